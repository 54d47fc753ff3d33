namespace WelmeLio.Core.Encrypt.Hash.SimHash.Interfaces;

/// <summary>
/// Interface for computing likeness
/// </summary>
public interface IAnalyser
{
	/// <summary>
	/// Get Likeness Value of 2 Strings from 0 - 1
	/// </summary>
	/// <param name="needle"></param>
	/// <param name="haystack"></param>
	/// <returns></returns>
	float GetLikenessValue(string? needle, string? haystack);
}
