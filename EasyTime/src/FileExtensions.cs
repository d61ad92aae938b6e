/*
 * Names two file formats, Csv and Html, with fixed numeric values.
 */
namespace EasyTime
{
    enum FileExtensions
    {
        Csv = 0,
        Html = 1,
    }
}
