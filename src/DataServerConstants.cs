/// <summary>
/// Коды периодов котировок в именах каналов QUIK
/// </summary>
internal static class DataServerConstants
{
    public const string scaleMin = "M";
    public const string scaleDay = "D";
    public const string scaleWeek = "W";
    public const string scaleMonth = "MN";
}
