/*
 * Holds a network of nodes as unmanaged arrays in static fields, with C runtime functions bound
 * through P/Invoke, and the entry point opens a Windows Forms window. acyclic_check runs
 * diffusion_path from each node that has links; the two share dstack, ds_top and level, so they
 * must not run at the same time. index_of finds whole-word, case-insensitive matches in wide
 * strings. compare_name and compare_type order NODE records. name_search does a binary search over
 * records sorted by name, using the same signed 16-bit comparison as compare_name.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows.Forms;



internal class Module1
{
	/// <summary>
	/// Number of entries filled in dstack; diffusion_path sets it to 0 only when a walk begins at
	/// its start node.
	/// </summary>
	[FixedAddressValueType]
	internal static int ds_top = 0;

	[FixedAddressValueType]
	internal static STACK dstack;

	/// <summary>
	/// Recursion depth of diffusion_path; it rises on entry and falls on return, so it is back to 0
	/// after a finished walk.
	/// </summary>
	[FixedAddressValueType]
	internal static int level = 0;

	[FixedAddressValueType]
	internal static unsafe PN* nw;

	[FixedAddressValueType]
	internal static int text_type = 0;

	[FixedAddressValueType]
	internal static int weight_given = 0;

	[FixedAddressValueType]
	internal static unsafe _iobuf* logstream;

	[FixedAddressValueType]
	internal static unsafe _iobuf* istream;

	[FixedAddressValueType]
	internal static unsafe _iobuf* ostream;

	[FixedAddressValueType]
	internal static unsafe NODE* nodes;

	[FixedAddressValueType]
	internal static int nsn = 0;

	/// <summary>
	/// acyclic_check visits nw indices 0 through nnodes - 1, so nw must hold at least this many
	/// entries.
	/// </summary>
	[FixedAddressValueType]
	internal static int nnodes = 1;

	/// <summary>
	/// Each binding below calls the MSVCR80 C runtime export of the same name with the cdecl
	/// convention.
	/// </summary>
	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "clock", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int clock();

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memmove", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* memmove(void* p0, void* p1, uint p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void* malloc(uint p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void free(void* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcscpy_s", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int wcscpy_s(char* p0, uint p1, char* p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "sqrt", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public extern static double sqrt(double p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcsncpy", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* wcsncpy(char* p0, char* p1, uint p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcsncmp", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int wcsncmp(char* p0, char* p1, uint p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fclose", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int fclose(_iobuf* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fgetws", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static char* fgetws(char* p0, int p1, _iobuf* p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_wfopen_s", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int _wfopen_s(_iobuf** p0, char* p1, char* p2);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "towlower", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public extern static ushort towlower(ushort p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fflush", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int fflush(_iobuf* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "rand", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public extern static int rand();

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "srand", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void srand(uint p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_wtof", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static double _wtof(char* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "fputws", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int fputws(char* p0, _iobuf* p1);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "rewind", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void rewind(_iobuf* p0);

	[DllImport("MSVCR80.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcscat_s", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static int wcscat_s(char* p0, uint p1, char* p2);


	/// <summary>
	/// Walks every node and starts diffusion_path from each one that has out-links, passing that
	/// node as both start and current node; returns the number of nodes whose walk came back to
	/// them, 0 when the network has no cycle.
	/// </summary>
	internal unsafe static int acyclic_check()
	{
		// Sets level to 0 so that a walk left unfinished by an earlier run does not carry over its
		// depth.
		level = 0;
		int cyclic = 0;
		for (int node = 0; node < nnodes; node++)
		{
			if (nw[node].nlinks != 0)
			{
				// Each call starts with node equal to start, which clears the visited stack, so
				// each node counts once and the total is the number of nodes that lie on some
				// cycle.
				cyclic += diffusion_path(node, node, nw);
			}
		}
		return cyclic;
	}


	/// <summary>
	/// Depth-first walk along the out-links from node; returns 1 once a link leads back to start,
	/// else 0. The nodes entered since the walk began stay on dstack and are not entered again.
	/// </summary>
	internal unsafe static int diffusion_path(int start, int node, PN* net)
	{
		if (node == start)
		{
			// Recursive calls never pass node equal to start, because the loop below stops at that
			// link first, so only the outermost call clears the stack.
			ds_top = 0;
		}
		// Entries are never popped when the walk backs out, so each node is entered at most once
		// per walk, even along a different path.
		dstack.items[ds_top++] = node;
		level++;
		int found = 0;
		for (int i = 0; i < net[node].nlinks && found == 0; i++)
		{
			int next = net[node].links[i];
			if (next == start)
			{
				found = 1;
				break;
			}
			int entered = 0;
			// Linear scan of the visited entries, so each link costs time in proportion to how
			// many nodes the walk has entered so far.
			for (int k = 0; k < ds_top; k++)
			{
				if (dstack.items[k] == next)
				{
					entered = 1;
				}
			}
			if (entered == 0)
			{
				// Example with links 0→1, 1→2, 2→0: start 0 pushes 0, enters 1, then 2, whose link
				// is 0, so 1 passes back up through each level.
				found = diffusion_path(start, next, net);
			}
		}
		level--;
		return found;
	}


	/// <summary>
	/// Returns the first index at or after begin_at where substr matches str without regard to case
	/// and sits between word separators, or -1 if there is none. Example: for "concat cat" and
	/// "CAT", the match at 3 fails because 'n' precedes it, and the search goes on to return 7.
	/// </summary>
	internal unsafe static int index_of(int begin_at, char* str, char* substr)
	{
		int strLength = 0;
		while (str[strLength] != '\0')
		{
			strLength++;
		}
		int substrLength = 0;
		while (substr[substrLength] != '\0')
		{
			substrLength++;
		}
		string text = "";
		for (int i = 0; i < strLength; i++)
		{
			text += (char)towlower((ushort)str[i]);
		}
		string pattern = "";
		for (int i = 0; i < substrLength; i++)
		{
			pattern += (char)towlower((ushort)substr[i]);
		}
		// The lowercased copies keep the same positions as str, so the separator checks below can
		// read the original characters. begin_at above strLength makes IndexOf throw.
		int position = text.IndexOf(pattern, begin_at);
		while (position != -1)
		{
			char before = position == 0 ? ' ' : str[position - 1];
			// Reads at most up to the terminator, since a match ends no later than strLength.
			char after = str[position + substrLength];
			bool startsWord = before == ' ' || before == ',' || before == '.' || before == '\t';
			bool endsWord = after == ' ' || after == ',' || after == '.' || after == '\t' || after == ':' || after == ';' || after == '-' || after == '\'' || after == '?' || after == '\0' || after == '\r' || after == '\n';
			if (startsWord && endsWord)
			{
				return position;
			}
			int next = position + 1;
			if (next == strLength)
			{
				return -1;
			}
			position = text.IndexOf(pattern, next);
		}
		return -1;
	}


	/// <summary>
	/// qsort-style comparator on the node names; positive when n1 sorts after n2.
	/// </summary>
	internal unsafe static int compare_name(void* n1, void* n2)
	{
		// Names are read as signed 16-bit units, so code units above 0x7FFF sort before ASCII. A
		// name that is a prefix of the other sorts first, because its terminator 0 is smaller.
		short* name1 = (short*)((NODE*)n1)->name;
		short* name2 = (short*)((NODE*)n2)->name;
		for (int i = 0; ; i++)
		{
			if (name2[i] < name1[i])
			{
				return 1;
			}
			if (name2[i] > name1[i])
			{
				return -1;
			}
			if (name2[i] == 0)
			{
				return 0;
			}
		}
	}


	/// <summary>
	/// Orders ascending by the node type.
	/// </summary>
	internal unsafe static int compare_type(void* n1, void* n2)
	{
		int type2 = ((NODE*)n2)->type;
		int type1 = ((NODE*)n1)->type;
		if (type2 < type1)
		{
			return 1;
		}
		// Returns 0 for equal types, -1 when n1 sorts first.
		return type2 != type1 ? -1 : 0;
	}


	/// <summary>
	/// Requires d to be sorted in the order compare_name gives. Returns the index of an exact
	/// match, or otherwise the position where str would be inserted, so callers must compare the
	/// name at that index to tell a hit from a miss.
	/// </summary>
	internal unsafe static int name_search(NODE* d, int num, char* str)
	{
		short* key = (short*)str;
		short* firstName = (short*)d->name;
		int i = 0;
		while (key[i] == firstName[i] && key[i] != 0)
		{
			i++;
		}
		// A key smaller than the first name has insertion point 0.
		if (key[i] < firstName[i])
		{
			return 0;
		}
		int low = 0;
		int high = num;
		for (;;)
		{
			int middle = (high + low) / 2;
			short* name = (short*)d[middle].name;
			int k = 0;
			while (key[k] == name[k] && key[k] != 0)
			{
				k++;
			}
			if (key[k] == name[k])
			{
				return middle;
			}
			// The range can no longer narrow. Example: names "a","c","e", num 3, key "d": middle 1
			// sets low=1, middle 2 sets high=2, middle 1 equals low, and the result is 2.
			if (middle == low)
			{
				return high;
			}
			if (key[k] > name[k])
			{
				low = middle;
			}
			else
			{
				high = middle;
			}
		}
	}


	/// <summary>
	/// Windows Forms requires a single-threaded apartment. Run blocks until the form closes, and
	/// then 0 is returned.
	/// </summary>
	[STAThread]
	internal static int Main(string[] args)
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.Run(new ToPajek.Form1());
		return 0;
	}
}
