/*
 * Checks which root nodes the explorer shows after start, with and without the Dbx root.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace Elrevia.Data.Explorer.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsBothRootsWithTheirProviders()
		{
			using (Harness h = new Harness().Start())
			{
				// The roots appear BDP first, then Dbx.
				Assert.Equal(new[] { "BDP Providers", "Dbx Providers" }, new[] { h.Tree.Nodes[0].Text, h.Tree.Nodes[1].Text });
				Assert.Equal(new[] { "MySQL" }, Harness.Texts(h.Tree.Nodes[0]));
				// The delegate driver is left out; Oracle is not installed.
				Assert.Equal(new[] { "MYSQL" }, Harness.Texts(h.Tree.Nodes[1]));
			}
		}

		[Fact]
		public void StartWithoutDbxFilesShowsOnlyTheBdpRoot()
		{
			// With false, the tree must hold only the BDP root.
			using (Harness h = new Harness(false).Start())
			{
				Assert.Single(h.Tree.Nodes);
				Assert.Equal("BDP Providers", h.Tree.Nodes[0].Text);
			}
		}
	}
}
