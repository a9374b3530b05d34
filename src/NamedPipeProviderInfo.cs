using System.IO.Pipes;
using WealthLab;
using WealthLab.DataProviders;
using log4net;

/// <summary>
/// Информация о поставщике данных из QUIK
/// </summary>
internal sealed class NamedPipeProviderInfo : WealthLab.DataProviders.MarketManagerService.MarketManagerInfo
{
    public NamedPipeProviderInfo() { }

    /// <summary>
    /// Имя поставщика данных
    /// </summary>
    public override string ProviderName()
    {
        return "QUIK real time data";
    }
}
