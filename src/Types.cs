using System.Runtime.InteropServices;

/// <summary>
/// The C runtime's FILE, used only through pointers.
/// </summary>
internal struct _iobuf
{
}

/// <summary>
/// A node record: its type at byte offset 4 and its zero-terminated name at byte offset 808.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal unsafe struct NODE
{
	[FieldOffset(4)]
	internal int type;

	[FieldOffset(808)]
	internal fixed char name[100];
}

/// <summary>
/// A node of the network: its count of out-links and the node numbers they lead to.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal unsafe struct PN
{
	[FieldOffset(852)]
	internal int nlinks;

	[FieldOffset(856)]
	internal int* links;
}

/// <summary>
/// The path walk's stack of node numbers, one int a node.
/// </summary>
internal unsafe struct STACK
{
	internal fixed int items[100000];
}
