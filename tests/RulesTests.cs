/*
 * Checks that the word filter flags and censors a bad word inside a longer name.
 */
using Xunit;

public class RulesTests {
	[Fact]
	public void BadwordsFilterFlagsWordsInsideLongerNames() {
		Assert.False(BadwordsFilter.ContainsBadWords("Hero"));
		Assert.True(BadwordsFilter.ContainsBadWords("BigShitKnight"));
		Assert.Equal("big***knight", BadwordsFilter.CensorBadWords("BigShitKnight"));
	}
}
