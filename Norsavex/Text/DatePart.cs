/*
 * Internal enum naming the day, month and year parts of a date.
 */
namespace Norsavex.Text
{
    enum DatePart
    {
        Day, 
        Month, 
        Year
    }
}
