/// <summary>
/// Customer kinds with None at 0; the twelve named customers follow as 1 to 12.
/// </summary>
public enum MixedCustomerType
{
    None = 0,			//	无客户
	Monkey,
	Cat,
	Rabbit,
	Dog,
	Fairy,
	Parrot,
	Deer,
	Bear,
	GrandMa,
	Sheep,
	Schnauzer,
	Lady
}
