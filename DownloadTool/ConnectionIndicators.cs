namespace DownloadTool
{
    /// <summary>
    /// Класс-индикатор достоверности
    /// </summary>
    public class ConnectionBadIndicator
    {
    }

    /// <summary>
    /// Класс-индикатор достоверности
    /// </summary>
    public class ConnectionOkIndicator
    {
    }
}
