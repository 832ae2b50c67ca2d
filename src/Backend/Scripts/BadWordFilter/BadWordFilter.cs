using System.Collections.Generic;
using System.Linq;
using System.Text;
using TaltaTix.Utilities;

namespace TaltaTix.BadWord
{
	// A match for this filter includes an index to the match and the word that was matched.
	public class Match
	{
		public readonly string Word;
		public readonly int Index;
		public Match(string word, int index)
		{
			this.Word = word;
			this.Index = index;
		}
		public override string ToString()
		{
			return $"[{this.Index}] {this.Word}";
		}
	}

	/// Filtering bad words using a specified list of blacklist and whitelist words with the
	/// ability to set different match strategies.
	/// By default, the matcher searches for the longest match in the input string.
	///
	/// Matching is always case insensitive.
	///
	/// See the Matcher class for code and performance details.
	public class BadWordFilter : Singleton<BadWordFilter>
	{
		////////////////////////////////////////////
		/// # Construction
		/// One-time initialization of the blacklist and whitelist dictionaries.
		///
		/// The complexity of the process is O(n(w+b)) where n is the number of
		/// words in the dictionary (n = b + w), w is the number of whitelist added
		/// and b is the number of blacklist added.
		///
		/// ## Limitations
		/// The minimum length of a word is based on how many bits are used
		/// to represent the length. I've currently set it to a long as this allows it
		/// to fit in 8 bytes (64 bits) and is fast to process.
		//////////////////////////////////////////// BEGIN
		private readonly Matcher blacklistSearch;
		private readonly Matcher whitelistSearch;

		public BadWordFilter()
		{
			this.blacklistSearch = new Matcher();
			this.whitelistSearch = new Matcher();
		}

		public void Init(IEnumerable<string> blacklist, IEnumerable<string> whitelist, MatchStrategy strategy = MatchStrategy.LongestMatch)
		{
			this.blacklistSearch.Init(blacklist, strategy);
			this.whitelistSearch.Init(whitelist, strategy);
		}

		public void SetMatchStrategy(MatchStrategy strategy)
		{
			this.blacklistSearch.SetMatchStrategy(strategy);
			this.whitelistSearch.SetMatchStrategy(strategy);
		}
		//////////////////////////////////////////// END

		////////////////////////////////////////////
		/// # Search - This is the primary function of this class
		/// Check if a string contains a bad word.
		///
		/// ## Parameters
		/// input - The string to filter for bad words.
		///
		/// ## Returns
		/// True if there is at least one occurrence of a bad word.
		/// False otherwise.
		////////////////////////////////////////////// BEGIN
		public bool HasBadWord(string input)
		{
			// Stops at the first kept blacklist match instead of scanning the whole input.
			return this.Match(input, stopOnMatch: true).Count > 0;
		}

		public string ReplaceAll(string input, char replacement = '*')
		{
			// Each match is overwritten character by character, so the length and later match
			// indices stay valid.
			StringBuilder sb = new StringBuilder(input);
			List<Match> matches = this.MatchAll(input);
			foreach (Match match in matches)
			{
				for (int i = 0; i < match.Word.Length; i++)
				{
					sb[match.Index + i] = replacement;
				}
			}
			return sb.ToString();
		}

		public List<Match> MatchAll(string input)
		{
			return this.Match(input, stopOnMatch: false);
		}

		/// <summary>
		/// whitelistStartIndex actually holds the last index covered by the latest whitelist match.
		/// A blacklist match is kept only if it reaches past that index. For example, with
		/// whitelist "class", blacklist "ass" and input "class": the whitelist match sets the index
		/// to 4, and "ass" at 2 ends at 4, so it is dropped.
		/// </summary>
		private List<Match> Match(string input, bool stopOnMatch)
		{
			List<Match> matches = new List<Match>();

			// This loop scans every letter in 'input'.
			// If the letter is the start of a blacklist word, it checks that no whitelist
			// words have a larger range. It also makes sure it doens't start inside
			// a found whitelist word (since this would be an error).
			int whitelistStartIndex = -1;
			// The loop runs one past the last character. MatchAtIndex returns null there.
			for (int inputIndex = 0; inputIndex <= input.Length; inputIndex++)
			{
				// No new whitelist lookup starts inside an earlier whitelist match.
				if (inputIndex > whitelistStartIndex)
				{
					/// Check for a match in the whitelist
					/// We have to check it first or blacklist will pic up the match instead
					Match whitelistMatch = this.whitelistSearch.MatchAtIndex(input, inputIndex);
					if (whitelistMatch != null)
					{
						whitelistStartIndex = inputIndex + (whitelistMatch.Word.Length - 1);
					}
				}

				// Get a match that starts at this input index.
				// This will return the longest or shortest depending on
				// the match strategy.
				// Then we check if the whitelist is a greater range
				Match blacklistMatch = this.blacklistSearch.MatchAtIndex(input, inputIndex);
				if (blacklistMatch != null)
				{
					// We have a blacklist match
					int blacklistEndIndex = inputIndex + (blacklistMatch.Word.Length - 1);
					if (blacklistEndIndex > whitelistStartIndex)
					{
						matches.Add(blacklistMatch);

						// Skip over input letters until the next word is found
						inputIndex = blacklistEndIndex;

						if (stopOnMatch)
						{
							break;
						}
					}
				}
			}

			return matches;
		}
		//////////////////////////////////////////// END
	}

	////////////////////////////////////////////
	/// The underlying matching class (that does all the work)
	/// aho-corasick isn't used since we want the caller to have
	/// a full list of what it has matched
	////////////////////////////////////////////
	public class Matcher
	{
		public Matcher()
		{
		}

		/// <summary>
		/// keyLength is the shortest word's length. Each word is bucketed by a key built from only
		/// its first keyLength characters. Words must be non-empty, because a length of 0 makes 64
		/// / keyLength divide by zero.
		/// </summary>
		public void Init(IEnumerable<string> words, MatchStrategy strategy)
		{
			SetMatchStrategy(strategy);

			if (words != null && words.Count() > 0)
			{
				// Get the minimum key length
				this.keyLength = words.Select(word => word.Length).Min();
				// With a shortest length of 4, the shift is 16 and each character gets its own 16
				// bits. Longer minimums shrink the shift so character bits overlap, and distinct
				// prefixes can share a bucket. IsMatch then confirms each candidate.
				this.keyShift = 64 / this.keyLength;

				UpdateWordDict(words);
			}
			else
			{
				this.keyLength = 0;
				wordDict = null;
			}
		}

		public void SetMatchStrategy(MatchStrategy strategy)
		{
			this.strategy = strategy;
		}

		public Match MatchAtIndex(string input, int inputIndex)
		{
			// Also rejects positions where the key window would run past the end of input.
			if (inputIndex > input.Length - this.keyLength || wordDict == null)
			{
				// if inputIndex is outside of range, or the dict doesn't exist
				return null;
			}

			long key = GetKey(input, inputIndex);
			HashSet<string> matchSet;
			bool success = wordDict.TryGetValue(key, out matchSet);

			if (success == false)
			{
				return null;
			}

			Match match = null;
			foreach (string word in matchSet)
			{
				if (inputIndex + word.Length <= input.Length && IsBetterMatch(match, input, inputIndex, word))
				{
					match = new Match(word, inputIndex);

					// FirstMatch takes the first matching word in HashSet enumeration order, which
					// is not defined.
					if (this.strategy == MatchStrategy.FirstMatch)
					{
						break;
					}
				}
			}

			return match;
		}

		private bool IsBetterMatch(Match previousMatch, string input, int inputIndex, string word)
		{
			bool isNewMatch = IsMatch(input, inputIndex, word);

			if (previousMatch == null || isNewMatch == false)
			{
				// There is no match to compare
				return isNewMatch;
			}

			bool updateMatch = false;
			switch (this.strategy)
			{
				case MatchStrategy.LongestMatch:
					updateMatch = word.Length > previousMatch.Word.Length;
					break;

				case MatchStrategy.ShortestMatch:
					updateMatch = word.Length < previousMatch.Word.Length;
					break;
			}

			return updateMatch;
		}

		private bool IsMatch(string input, int inputIndex, string word)
		{
			// Follows word backwards since this usually fails on the first letter
			for (int i = word.Length - 1; i >= 0; i--)
			{
				// Stored words are already lowercase, so only the input side needs lowering.
				if (word[i] != char.ToLowerInvariant(input[inputIndex + i]))
				{
					return false;
				}
			}
			return true;
		}

		private void UpdateWordDict(IEnumerable<string> words)
		{
			this.wordDict = new Dictionary<long, HashSet<string>>();

			foreach (string word in words)
			{
				long key = this.GetKey(word, 0);
				if (!wordDict.ContainsKey(key))
				{
					wordDict.Add(key, new HashSet<string>());
				}
				// The key is built from the original word, but GetKey lowers each character, so it
				// matches the key of the stored lowercase word.
				wordDict[key].Add(word.ToLowerInvariant());
			}
		}

		private long GetKey(string input, int inputIndex)
		{
			// For fast hashing, the first word matching letters are just mapped to a long.
			// No actual comparison is done.
			long key = 0;
			for (int i = 0; i < this.keyLength; ++i)
			{
				key += ((long)char.ToLowerInvariant(input[inputIndex + i]) << (keyShift * i));
			}
			return key;
		}

		private int keyLength;
		private Dictionary<long, HashSet<string>> wordDict;
		private int keyShift;
		private MatchStrategy strategy;
	}
}
