/// <summary>
/// Plain mutable holder pairing an integer id with a float value.
/// </summary>
public class ParamterModificator
{
	private int id;

	private float value;

	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public float Value
	{
		get
		{
			return value;
		}
		set
		{
			this.value = value;
		}
	}
}
