/*
 * Exposes a file's short name and full name as read-only properties.
 */
namespace RENRIDOR.Core.Data
{
    public interface IFileDB
    {
        #region Properties

        string FileName { get; }

        string FullName { get; }

        #endregion Properties
    }
}
