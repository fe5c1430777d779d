using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Shared maths, time and text helpers.
/// </summary>
public static class CLutil
{
	/// <summary>
	/// Maps v from [inMin, inMax] to [outMin, outMax], clamped to the output range. Either range may
	/// run backwards (inMin > inMax or outMin > outMax). An empty input range gives outMax once v
	/// reaches it, else outMin.
	/// </summary>
	public static float MapRange_clamp(float v, float inMin, float inMax, float outMin, float outMax)
	{
		float t = mapRangeFraction(v, inMin, inMax);
		return outMin + t * (outMax - outMin);
	}

	/// <summary>
	/// As MapRange_clamp, then eased with an elastic ease-out: it overshoots outMax and settles on it
	/// at the end of the input range. period is the wobble length as a fraction of the range (0.3
	/// is a typical value).
	/// </summary>
	public static float MapRange_clamp_easeOutElastic(float v, float inMin, float inMax, float outMin, float outMax, float period)
	{
		float t = mapRangeFraction(v, inMin, inMax);
		if (t <= 0.0f)
		{
			return outMin;
		}
		if (t >= 1.0f)
		{
			return outMax;
		}
		float change = outMax - outMin;
		float s = period / 4.0f;
		return outMin + change + change * Mathf.Pow(2.0f, -10.0f * t) * Mathf.Sin((t - s) * (2.0f * Mathf.PI) / period);
	}

	private static float mapRangeFraction(float v, float inMin, float inMax)
	{
		if (inMin == inMax)
		{
			return (v >= inMax) ? 1.0f : 0.0f;
		}
		return Mathf.Clamp01((v - inMin) / (inMax - inMin));
	}

	/// <summary>
	/// Current Unix time in whole seconds.
	/// </summary>
	public static int GetCurrentTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Integer with thousands separators, e.g. 1234 gives "1,234".
	/// </summary>
	public static string FormatInteger(int i)
	{
		return i.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Coin price, e.g. 1500 gives "$1,500".
	/// </summary>
	public static string FormatCost(int cost)
	{
		return "$" + FormatInteger(cost);
	}

	/// <summary>
	/// Countdown text: "MM:SS" under an hour, otherwise "HH:MM:SS".
	/// </summary>
	public static string Format_HHMMSS(int seconds)
	{
		int hours = seconds / 3600;
		int minutes = (seconds / 60) % 60;
		int secs = seconds % 60;
		if (hours > 0)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", hours, minutes, secs);
		}
		return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", minutes, secs);
	}
}
