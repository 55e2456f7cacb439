/// <summary>
/// Spin mode with explicit values: Manual is 0 and Auto is 1.
/// </summary>
public enum SpinType 
{
	Manual = 0,
	Auto = 1
}
