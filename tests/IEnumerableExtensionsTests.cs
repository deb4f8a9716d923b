/*
 * Checks the forward and backward index searches on two fixed frames: each returns a zero-based
 * position or -1, and any start index is itself included in the search.
 */
using Lorlenia.Common;
using Xunit;

public class IEnumerableExtensionsTests
{
    // Two frames as the drawer sends them: STX 'O' ETX STX 'K' ETX.
    private static readonly byte[] Frames = { 2, 79, 3, 2, 75, 3 };

    [Fact]
    public void FindIndexGivesTheFirstMatchOrMinusOne()
    {
        Assert.Equal(2, Frames.FindIndex(item => item == 3));
        Assert.Equal(-1, Frames.FindIndex(item => item == 9));
    }

    [Fact]
    public void FindIndexFromAStartIndexPassesOverTheItemsBeforeIt()
    {
        // From index 3 the ETX at 2 is skipped, which gives 5, and the STX at 3 itself matches.
        Assert.Equal(5, Frames.FindIndex(3, item => item == 3));
        Assert.Equal(3, Frames.FindIndex(3, item => item == 2));
        Assert.Equal(-1, Frames.FindIndex(4, item => item == 2));
    }

    [Fact]
    public void FindLastIndexGivesTheLastMatchOrMinusOne()
    {
        Assert.Equal(5, Frames.FindLastIndex(item => item == 3));
        Assert.Equal(-1, Frames.FindLastIndex(item => item == 9));
    }

    [Fact]
    public void FindLastIndexFromAStartIndexSearchesBackFromIt()
    {
        // Back from 4, the ETX at 2 comes first; from 1, only indices 1 and 0 remain.
        Assert.Equal(2, Frames.FindLastIndex(4, item => item == 3));
        Assert.Equal(3, Frames.FindLastIndex(3, item => item == 2));
        Assert.Equal(-1, Frames.FindLastIndex(1, item => item == 3));
    }
}
