/// <summary>
/// Returns the date at hours:mins moved ahead 0 to 6 days to the next startOfWeek, e.g. Friday with
/// Monday adds 3 days.
/// </summary>
public static class ExtensionMethods
{
    public static System.DateTime SetTimer(this System.DateTime dt, System.DayOfWeek startOfWeek, int mins, int hours )
{
    System.DateTime tempdt = new System.DateTime( dt.Year, dt.Month, dt.Day, hours, mins, 0);
    int diff = (int)startOfWeek - (int)dt.DayOfWeek;
    if (diff < 0)
        diff += 7;

        UnityEngine.Debug.Log(tempdt);
    return tempdt.AddDays( diff );
}}
