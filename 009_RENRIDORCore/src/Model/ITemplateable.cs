/*
 * Describes a named item, possibly a template, that can compare itself with others, find or copy
 * an equal item in another DataManager, and save or delete itself.
 */
using Telveren.Core.Data;

namespace RENRIDOR.Core.Model
{
    public interface ITemplateable
    {
        string Name { get; set; }

        bool IsTemplate { get; }

        bool Display { get; }

        bool IsEqual(ITemplateable other);

        ITemplateable GetEqual(DataManager target);

        ITemplateable CopyTo(DataManager target);

        void Save();

        void Delete();
    }
}
