/*
 * Abstract Stream subclass that adds no members of its own.
 */
using System.IO;

namespace EVLALIO
{
    public abstract class NetworkStream : Stream
    {
    }
}
