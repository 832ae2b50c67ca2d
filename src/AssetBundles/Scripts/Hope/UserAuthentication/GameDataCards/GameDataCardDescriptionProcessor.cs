/*
 * Turns a card's localized description into display text for a given level. It replaces tokens
 * such as {A} or {B,percent} with values calculated from the card's raw data, wraps each value in
 * a colour tag and leaves the colour itself as a placeholder. Tokens are found by regex, each is
 * parsed into a name and a type, and the type decides the scaling and whether a percent sign is
 * added.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
	public static class GameDataCardDescriptionProcessor
	{
		private const string variableNameCaptureGroup = "name";
		private const string variableTypeCaptureGroup = "type";
		/// <summary>
		/// Matches one uppercase letter, optionally followed by a comma and a lowercase word. "{A}"
		/// and "{C,second}" match; "{a}" and "{AB}" do not and stay in the text.
		/// </summary>
		private const string variableTokenPattern = @"\{(?<" + variableNameCaptureGroup + @">[A-Z])(,(?<" + variableTypeCaptureGroup + @">[a-z]+))?\}";
		/// <summary>
		/// Placeholder written into every colour tag; the caller must replace it with a real colour
		/// value.
		/// </summary>
		public static readonly string ReplaceColorKeyword = "[color]";

		public static string GetDescriptionAtLevel(GameDataCard gameDataCard, int cardLevel)
		{
			string resultText = gameDataCard.CardDescription;
			var variableTokens = GetTextVariableTokens(resultText);
			foreach (var token in variableTokens)
			{
				// The letter is lowercased to form the raw-data key, so {A} reads key "a", the
				// same key GameDataCardAttackParams uses for Damage.
				FP calculatedValue = GameDataCardParams.GetCalculatedValue(gameDataCard.RawDataDict, token.VariableName.ToLowerInvariant(), cardLevel);

				// Percent scales by 100 and second divides by 1000: a raw 0.25 shows as 25%, and a
				// raw 1500 shows as 1.5.
				if (token.VariableType == VariableType.Percent)
				{
					calculatedValue *= (FP)100f;
				}
				else if (token.VariableType == VariableType.Second)
				{
					calculatedValue /= (FP)1000f;
				}
				// Replace swaps every occurrence of the token text at once. A repeated token is
				// therefore filled on its first match, and later matches of it find nothing left.
				resultText = resultText.Replace(token.TokenString, CreateFormattedString(token.VariableType == VariableType.Percent, calculatedValue));
			}

			return resultText;
		}

		/// <summary>
		/// With isPercentType true and a value of 25, the result is
		/// "&lt;color=[color]&gt;25%&lt;/color&gt;".
		/// </summary>
		public static string CreateFormattedString(bool isPercentType, FP value)
		{
			string suffix = isPercentType ? "%</color>" : "</color>";
			string colorString = "<color=" + ReplaceColorKeyword + ">{0}" + suffix;
			return string.Format(colorString, value);
		}

		private class VariableType : TAStringEnum<VariableType>
		{
			protected VariableType(string value) : base(value) { }

			public static readonly VariableType Number = new VariableType("number");
			public static readonly VariableType Percent = new VariableType("percent");
			public static readonly VariableType Second = new VariableType("second");
		}

		private class VariableToken
		{
			public readonly string TokenString;
			public readonly string VariableName;
			public readonly VariableType VariableType;

			public VariableToken(Match match)
			{
				TokenString = match.Value;
				VariableName = match.Groups[variableNameCaptureGroup].Value;
				VariableType = VariableType.FromString(match.Groups[variableTypeCaptureGroup].Value);
				// When FromString yields null, Number is used, so the value is shown unscaled and
				// without a percent sign.
				if (VariableType == null)
					VariableType = VariableType.Number;
			}
		}

		private static IEnumerable<VariableToken> GetTextVariableTokens(string text)
		{
			MatchCollection matches = Regex.Matches(text, variableTokenPattern);
			// Matches are taken from the unmodified description, and the Select is evaluated
			// lazily as the foreach walks it.
			return matches.Cast<Match>().Select(match => new VariableToken(match));
		}
	}
}
