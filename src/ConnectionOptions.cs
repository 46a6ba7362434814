/*
 * Settings for building a SQLite connection string; Default leaves both ReadOnly and UseUriPath
 * false.
 */
namespace QuareFen.Storage.SQLite
{
    public struct ConnectionOptions
    {
        public static readonly ConnectionOptions Default = new ConnectionOptions();

        public bool ReadOnly { get; set; }

        public bool UseUriPath { get; set; }
    }
}
