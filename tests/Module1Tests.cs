/*
 * Tests Module1 by building NODE and PN records in memory, placing them in Module1's static fields
 * (nw, nnodes) or passing pointers, then checking results and the static counters ds_top and
 * level.
 */
using System;
using System.Windows.Forms;
using Xunit;

public unsafe class Module1Tests
{
	/// <summary>
	/// The default record is all zero, so the copied name stays zero-terminated while it is shorter
	/// than 100 chars.
	/// </summary>
	static NODE node(string name, int type)
	{
		NODE n = default(NODE);
		for (int i = 0; i < name.Length; i++)
		{
			n.name[i] = name[i];
		}
		n.type = type;
		return n;
	}

	[Fact]
	public void start_runs_the_main_window()
	{
		Form ran = null;
		EventHandler idle = null;
		// Runs once, on the first idle: it unhooks itself, records the open window and closes it
		// so Main can return.
		idle = (s, e) =>
		{
			Application.Idle -= idle;
			ran = Application.OpenForms[0];
			ran.Close();
		};
		Application.Idle += idle;
		Assert.Equal(0, Module1.Main(new string[0]));
		Assert.IsType<ToPajek.Form1>(ran);
	}

	[Fact]
	public void acyclic_check_counts_the_nodes_on_a_cycle()
	{
		// 2 -> 0 -> 1 and 2 -> 1: two paths into node 1; node 3 has no out-links.
		PN* net = stackalloc PN[4];
		int* from0 = stackalloc int[] { 1 };
		int* from1 = stackalloc int[] { 2 };
		int* from2 = stackalloc int[] { 0, 1 };
		net[0].nlinks = 1;
		net[0].links = from0;
		net[1].links = from1;
		net[2].nlinks = 2;
		net[2].links = from2;
		Module1.nw = net;
		Module1.nnodes = 4;
		Assert.Equal(0, Module1.acyclic_check());
		// Node 3 is not walked, so the stack keeps node 2's walk, each node entered once.
		Assert.Equal(3, Module1.ds_top);
		// Adds the link 1 -> 2, closing the cycle 0 -> 1 -> 2 -> 0 of three nodes.
		net[1].nlinks = 1;
		Assert.Equal(3, Module1.acyclic_check());
		Assert.Equal(0, Module1.level);
	}

	[Fact]
	public void index_of_finds_whole_words_only()
	{
		fixed (char* cat = "cat")
		fixed (char* text = "The Cat, a cat's (cat concatenate")
		fixed (char* word = "concat")
		{
			// The first argument is the start position; "Cat" at 4 matches the lowercase key.
			Assert.Equal(4, Module1.index_of(0, text, cat));
			Assert.Equal(11, Module1.index_of(5, text, cat));
			// Both "(cat" at 18 and "cat" inside "concatenate" are expected to be rejected.
			Assert.Equal(-1, Module1.index_of(12, text, cat));
			Assert.Equal(-1, Module1.index_of(0, text, word));
		}
	}

	static int search(NODE* d, string key)
	{
		fixed (char* k = key)
		{
			return Module1.name_search(d, 3, k);
		}
	}

	[Fact]
	public void name_search_finds_names_sorted_by_compare_name()
	{
		NODE[] d = { node("f", 0), node("b", 0), node("d", 0) };
		Array.Sort(d, (a, b) => Module1.compare_name(&a, &b));
		fixed (NODE* sorted = d)
		{
			// A missing key gives the index of the first greater name: "a" gives 0, "z" gives 3.
			Assert.Equal(new[] { 0, 1, 2, 0, 1, 2, 3 }, new[] { search(sorted, "b"), search(sorted, "d"), search(sorted, "f"), search(sorted, "a"), search(sorted, "c"), search(sorted, "e"), search(sorted, "z") });
		}
	}

	[Fact]
	public void compare_type_orders_by_type()
	{
		NODE low = node("z", 1);
		NODE high = node("a", 2);
		// Type alone decides the order; "z" sorts before "a".
		Assert.Equal(new[] { -1, 0, 1 }, new[] { Module1.compare_type(&low, &high), Module1.compare_type(&low, &low), Module1.compare_type(&high, &low) });
	}
}
