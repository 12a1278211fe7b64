/*
 * Contract for converting objects of one Type to and from byte arrays.
 */
using System;

namespace RENRIDOR.Core.Application.Message
{
    public interface ITypeConverter
    {
        Type Type { get; }

        int GetSize(object o);

        byte[] Produce(object o);

        object Consume(byte[] array);
    }
}
