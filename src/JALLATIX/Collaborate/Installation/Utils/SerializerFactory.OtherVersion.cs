/*
 * A generic class over T that declares no members of its own.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    public class SerializerFactory<T>
    {
    }
}
