/*
 * Selects how WpfChart draws its data: as a bitmap line or as canvas bars.
 */
namespace DM65DeskTop.UserDefineControls
{
    public enum ChartType
    {
        LineChart = 0,
        ColumnChart = 1
    }
}
