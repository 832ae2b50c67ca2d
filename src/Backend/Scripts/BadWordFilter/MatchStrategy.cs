namespace TaltaTix.BadWord
{
	// Which of the dictionary words starting at the same letter counts as the match.
	public enum MatchStrategy
	{
		LongestMatch,
		ShortestMatch,
		FirstMatch
	}
}
