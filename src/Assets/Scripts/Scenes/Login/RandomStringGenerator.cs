/*
 * Builds an 8-character string, drawing each character, repeats allowed, from lowercase letters
 * and digits minus the excluded ones.
 */
using System.Linq;
using UnityEngine;

// Random strings for the generated GameSparks user names and passwords.
public static class RandomStringGenerator
{
	const string characters = "abcdefghijklmnopqrstuvwxyz0123456789";
	const int length = 8;

	public static string GetRandomString(char[] excludedChars)
	{
		string allowed = new string(characters.Where(c => !excludedChars.Contains(c)).ToArray());
		char[] result = new char[length];
		for(int i = 0; i < length; i++)
			result[i] = allowed[Random.Range(0, allowed.Length)];
		return new string(result);
	}
}
