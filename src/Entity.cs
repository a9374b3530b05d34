/*
 * Holds the data types that the named-pipe quote reader fills and throws. BarMessage is a plain
 * mutable record for one bar; NamedPipeDataProvider.ReadBar fills it field by field before it is
 * copied into a WealthLab Bars series. The exception classes all derive from ProtocolException and
 * only forward their constructors, so each carries an optional numeric ErrorCode next to its
 * message. The provider throws each one at a distinct stage of reading the pipe, and LoadBars
 * catches them through the common base.
 */
using System;

/// <summary>
/// Performs no validation. The reader assigns Time from a UTC file time, and the prices and volume
/// from the raw doubles it receives.
/// </summary>
internal sealed class BarMessage
{
    private DateTime _time;
    private double _open;
    private double _high;
    private double _low;
    private double _close;
    private double _volume;

    public BarMessage()
    {
    }

    /// <summary>
    /// For minute scales the reader moves this value forward by one bar interval before storing it,
    /// so a 5-minute bar read as 10:00 is stored as 10:05.
    /// </summary>
    public DateTime Time
    {
        get { return _time; }
        set { _time = value; }
    }

    public double Open
    {
        get { return _open; }
        set { _open = value; }
    }

    public double High
    {
        get { return _high; }
        set { _high = value; }
    }

    public double Low
    {
        get { return _low; }
        set { _low = value; }
    }

    public double Close
    {
        get { return _close; }
        set { _close = value; }
    }

    public double Volume
    {
        get { return _volume; }
        set { _volume = value; }
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class HandshakeException : ProtocolException
{
    /// <summary>
    /// Constructors without an erroCode argument leave ErrorCode at 0. The provider throws this
    /// type only through the two-argument form, with codes 1001 and 1002.
    /// </summary>
    public HandshakeException() { }
    public HandshakeException(string msg) : base(msg)
    {
    }

    public HandshakeException(string msg, Exception ex) : base(msg, ex)
    {
    }

    /// <summary>
    /// The int-only form passes no message to Exception, so Message falls back to the framework's
    /// default text while ErrorCode holds the code.
    /// </summary>
    public HandshakeException(int erroCode) : base(erroCode)
    {
    }
    public HandshakeException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class ServerErrorException : ProtocolException
{
    public ServerErrorException() { }
    public ServerErrorException(string msg) : base(msg)
    {
    }

    public ServerErrorException(string msg, Exception ex) : base(msg, ex)
    {
    }

    /// <summary>
    /// The provider raises this type only with code 2001, when the four bytes after a no-data
    /// message cannot be read.
    /// </summary>
    public ServerErrorException(int erroCode) : base(erroCode)
    {
    }
    public ServerErrorException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class ScaleHeaderException : ProtocolException
{
    public ScaleHeaderException() { }
    public ScaleHeaderException(string msg) : base(msg)
    {
    }

    public ScaleHeaderException(string msg, Exception ex) : base(msg, ex)
    {
    }
    public ScaleHeaderException(int erroCode) : base(erroCode)
    {
    }
    public ScaleHeaderException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class MessageTypeException : ProtocolException
{
    public MessageTypeException() { }
    public MessageTypeException(string msg) : base(msg)
    {
    }

    public MessageTypeException(string msg, Exception ex) : base(msg, ex)
    {
    }

    public MessageTypeException(int erroCode) : base(erroCode)
    {
    }
    public MessageTypeException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class SecurityNameException : ProtocolException
{
    public SecurityNameException() { }
    public SecurityNameException(string msg) : base(msg)
    {
    }

    public SecurityNameException(string msg, Exception ex) : base(msg, ex)
    {
    }

    public SecurityNameException(int erroCode) : base(erroCode)
    {
    }
    public SecurityNameException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}

/// <summary>
/// Внутреннее исключительное состояние для работы с именнованными каналами
/// </summary>
internal sealed class UnknownMessageException : ProtocolException
{
    public UnknownMessageException() { }
    public UnknownMessageException(string msg) : base(msg)
    {
    }

    public UnknownMessageException(string msg, Exception ex) : base(msg, ex)
    {
    }
    public UnknownMessageException(int erroCode) : base(erroCode)
    {
    }
    public UnknownMessageException(int erroCode, string msg) : base(erroCode, msg)
    {
    }
}
