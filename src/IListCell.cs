/// <summary>
/// A cell of a UIList: GetDataType picks the prototype for an item, Init shows the item.
/// </summary>
public interface IListCell
{
    void Init(object data);

    System.Type GetDataType();
}
