/*
 * Checks that WWNMetaDesc genre and tone lookups return named entries for known codes and fall
 * back to the shared OtherGenre or NotFound objects otherwise.
 */
using Zalnodor.Music.Database.DAP.WWN;
using Xunit;

namespace Zalnodor.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void WWNMetaDescReadsTheGenreAndToneTables()
		{
			var metaDesc = new WWNMetaDesc();
			Assert.Equal("Jazz", metaDesc.FindMetaGenre("D   105").Name);
			Assert.Same(WWNMetaDesc.OtherGenre, metaDesc.FindMetaGenre("no such code"));
			Assert.NotEqual(WWNMetaDesc.NotFound.Name, metaDesc.FindMetaTone("D   200").Name);
			Assert.Same(WWNMetaDesc.NotFound, metaDesc.FindMetaTone("no such code"));
		}
	}
}
