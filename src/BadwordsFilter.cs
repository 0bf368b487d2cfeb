using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Case-insensitive substring filter; matches inside longer words count too.
/// </summary>
public class BadwordsFilter{

	private static List<string> bwords = new List<string> { "assbandit", "anal", "anus", "ballsack", "bastard", "bitch", "biatch", "blowjob", "blow job", "boner", "buttplug", "clitoris", "cock", "cunt", "damn", "dick", "dildo", "dyke", "fag", "fack", "feck", "fellate", "fellatio", "f uck", "fu ck", "fuc k", "fuck", "f u c k", "fudgepacker", "fudge packer", "Goddamn", "God damn", "homo", "jizz", "labia", "lmfao", "muff", "nigger", "nigga", "nigguh", "n igger", "nagger", "penis", "piss", "prick", "pube", "pussy", "queer", "scrotum", "sex", "shit", "s hit", "sh1t", "slut", "smegma", "spunk", "terd", "turd", "twat", "vagina", "wank", "whore", "rapist", "jism", "hitler"}; //list of profane words
	public static string CensorBadWords(string s)
	{
		// The returned string is fully lowercased, not only the censored parts.
		s = s.ToLower(); //converts to lowercase for case insensitive filtering
		// Entries with capitals such as "Goddamn" can never match the lowercased input.
		foreach(string w in bwords) //foreach bad word
		{
			if(s.Contains(w)) //if input string contains bad word in string
			{
				s = s.Replace(w, "***"); //replace bad word with 3 asterisks.
			}
		}
		return s;
	}

	/// <summary>
	/// Same matching as CensorBadWords; true on the first hit.
	/// </summary>
	public static bool ContainsBadWords(string s)
	{
		s = s.ToLower();
		foreach(string w in bwords)
		{
			if(s.Contains(w))
			{
				return true;
			}
		}
		return false;


	}

}
