/*
 * Describes a named value with an identifier, comment and ignore flag that writes itself to bytes
 * and reads itself back from a buffer starting at an offset.
 */
namespace RENRIDOR.Core.Application.Procedure
{
    public interface IProcedureValue
    {
        string Name { get; set; }

        string Ident { get; set; }

        string Comment { get; set; }

        object Val { get; set; }

        bool Ignore { get; set; }

        byte[] Produce();

        int Consume(byte[] bytes, int offset);

        void Clear();

        void SetToDefault();

        void SetInitial();

        string ToString();
    }
}
