/// <summary>
/// Implementers return a base class type as a System.Type.
/// </summary>
public interface IRegisteredComponent
{
    System.Type GetRegisteredComponentBaseClassType();
}
