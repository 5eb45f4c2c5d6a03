/// <summary>
/// Data holder pairing a float timestamp with a name.
/// </summary>
public class TimeStamp 
{

	public float timestamp;
	public string name;

	public TimeStamp(float t, string n) 
	{
		timestamp = t;
		name = n;
	}
}
