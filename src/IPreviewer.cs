/// <summary>
/// Contract for types that show a preview of the StoreItem they are passed.
/// </summary>
public interface IPreviewer {
    void Preview(StoreItem storeItemArg);
}
