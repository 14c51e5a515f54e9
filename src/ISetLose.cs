/// <summary>
/// Implemented by anything that can be put into its lost state through SetLose.
/// </summary>
public interface ISetLose
{
    void SetLose ();
}
