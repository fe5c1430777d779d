/// <summary>
/// One clamped linear mapping from [inMin, inMax] to [outMin, outMax].
/// </summary>
[System.Serializable]
public class RangeMap
{
	public float inMin;
	public float inMax;
	public float outMin;
	public float outMax;

	public RangeMap()
	{
	}

	public RangeMap(float _inMin, float _inMax, float _outMin, float _outMax)
	{
		inMin = _inMin;
		inMax = _inMax;
		outMin = _outMin;
		outMax = _outMax;
	}

	public float ValueForInput(float x)
	{
		return CLutil.MapRange_clamp(x, inMin, inMax, outMin, outMax);
	}
}
