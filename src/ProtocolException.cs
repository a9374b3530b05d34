using System;

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal class ProtocolException : Exception
{
    private int _erroCode;

    public ProtocolException() { }
    public ProtocolException(string msg) : base (msg)
    {
    }

    public ProtocolException (string msg, Exception ex) : base (msg, ex)
    {
    }

    /// <summary>
    /// No message is passed here, so Message is the default Exception text.
    /// </summary>
    public ProtocolException(int erroCode)
    {
        _erroCode = erroCode;
    }
    public ProtocolException(int erroCode, string msg) : base(msg)
    {
        _erroCode = erroCode;
    }

    /// <summary>
    /// Код ошибки
    /// </summary>
    public int ErrorCode
    {
        get { return _erroCode; }
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class BarFormatException : ProtocolException
{
    public BarFormatException() { }
    public BarFormatException(string msg) : base(msg)
    {
    }

    public BarFormatException(string msg, Exception ex) : base(msg, ex)
    {
    }

    public BarFormatException(int erroCode) : base(erroCode)
    {
    }
    public BarFormatException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}
