/*
 * Holds a type, an id and an offset together as one record.
 */
namespace QuickBuilder.QS
{
public
class IntelliData
{
	public string type, id;
	public int offset;

	public
	IntelliData(string type, string id, int offset)
	{
		this.type = type;
		this.id = id;
		this.offset = offset;
	}
};

}
