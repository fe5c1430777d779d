/// <summary>
/// A curve through (inputs[i], outputs[i]) points, joined by straight lines. Inputs must rise.
/// Below the first input it gives the first output, above the last input the last output.
/// </summary>
[System.Serializable]
public class NonLinearMapping
{
	public float[] inputs;
	public float[] outputs;

	public float ValueForInput(float x)
	{
		if (x <= inputs[0])
		{
			return outputs[0];
		}
		for (int i = 1; i < inputs.Length; i++)
		{
			if (x <= inputs[i])
			{
				return CLutil.MapRange_clamp(x, inputs[i - 1], inputs[i], outputs[i - 1], outputs[i]);
			}
		}
		return outputs[inputs.Length - 1];
	}
}
