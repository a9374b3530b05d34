/*
 * Reads the bar history for one security from a local named pipe and builds a WealthLab Bars
 * series from it. LoadBars builds the pipe name from the class code, security code and scale, and
 * connects. It then reads a fixed header in strict order (handshake, security name, bar scale) and
 * loops over typed messages until an end message with status 0 arrives. Every field goes through
 * ReadBytes and is decoded with BitConverter in the machine's byte order. One shared instance is
 * exposed through GetInstance, and LoadBarsInRange filters the result of LoadBars by date.
 */
using System;
using System.IO.Pipes;
using System.Text;
using log4net;
using WealthLab;
using WealthLab.DataProviders;

internal sealed class NamedPipeDataProvider
{
    /// <summary>
    /// Логгирование работы
    /// </summary>
    static readonly ILog log = LogManager.GetLogger(typeof(NamedPipeDataProvider));

    /// <summary>
    /// Коды интервалов, запрашиваемых у QUIK
    /// </summary>
    public const string INTERVAL_TICK = "T";
    public const string INTERVAL_ONE_MINUTE = "M";
    public const string INTERVAL_ONE_WEEK = "W";
    public const string INTERVAL_ONE_MONTH = "MN";
    Random _rnd;

    private static readonly NamedPipeDataProvider _instance = new NamedPipeDataProvider();

    static NamedPipeDataProvider()
    {
    }

    private NamedPipeDataProvider()
    {
        _rnd = new Random();
    }
    /// <summary>
    /// Получение экземпляра класса NamedPipeDataProvider по шаблону Singleton
    /// </summary>
    public static NamedPipeDataProvider GetInstance()
    {
        return _instance;
    }
    /// <summary>
    /// Получить котировки за указанный период
    /// </summary>
    public WealthLab.Bars LoadBarsInRange(WealthLab.BarDataScale barScale, string classCode, string secCode, System.DateTime StartDate, System.DateTime EndDate, bool bUpdate)
    {
        WealthLab.Bars initBar = LoadBars(barScale, classCode, secCode, bUpdate);
        WealthLab.Bars newBar = new WealthLab.Bars(initBar);

        if (initBar != null)
        {
            for (int i = 0; i < initBar.Count; i++)
            {
                // The range is open at the start and closed at the end. With StartDate 10:00 and
                // EndDate 11:00, a bar stamped 10:00 is dropped and one stamped 11:00 is kept.
                if (initBar.Date[i] > StartDate && initBar.Date[i] <= EndDate)
                {
                    newBar.Add(initBar.Date[i], initBar.Open[i], initBar.High[i], initBar.Low[i], initBar.Close[i], initBar.Volume[i]);
                }
            }
        }
        return newBar;
    }

    /// <summary>
    /// Получить котировки по требуемым значениям
    /// </summary>
    public WealthLab.Bars LoadBars(WealthLab.BarDataScale barScale, string classCode, string secCode, bool updateBars)
    {
        WealthLab.Bars bars = null;

        string sPipeName = GetPipeName(barScale, classCode, secCode, false);

        NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", sPipeName, PipeDirection.InOut, PipeOptions.None);

        try
        {
            // Waits at most 1000 ms for the server. A timeout lands in the general catch below and
            // is rethrown as a plain Exception.
            pipeClient.Connect(1000);

            // The stream is read strictly in sequence, so these three header reads must stay in
            // this order. Any mismatch throws a ProtocolException subtype that ends the load.
            ReadHandshake(pipeClient);

            string sSymbol = ReadSecurityName(pipeClient);

            WealthLab.BarDataScale barScaleRead = ReadScale(pipeClient);

            bars = new WealthLab.Bars(classCode, barScaleRead.Scale, barScaleRead.BarInterval);
            bars.SecurityName = sSymbol;

            bool bContinue = true;
            while (bContinue)
            {
                short msgType = 0;
                byte[] bProtocol;

                // Each pass starts with a two-byte message type. If the pipe closes before one
                // arrives, the load fails with code 1008 instead of returning the bars read so
                // far.
                bool bRead = ReadBytes(pipeClient, sizeof(short), out bProtocol);
                if (bRead)
                {
                    msgType = BitConverter.ToInt16(bProtocol, 0);
                }
                else
                {
                    throw new MessageTypeException(1008, "Invalid message response type");
                }

                switch (msgType)
                {
                    case 5: //ProtocolDataBlock.kExportPause
                        log.Debug("Message Response Data Exporting is paused");
                        break;
                    case 7: //ProtocolDataBlock.kExportNoData
                        // The four bytes after a no-data message must be consumed to keep the
                        // stream aligned on the next message type. A short read ends the load with
                        // code 2001.
                        bool success = ReadBytes(pipeClient, 4, out bProtocol);
                        if (success)
                        {
                            Int32 sleepTime = BitConverter.ToInt32(bProtocol, 0);
                        }
                        else
                        {
                            throw new ServerErrorException(2001, "Invalid dataSleep time");
                        }
                        break;
                    case 8: //ProtocolDataBlock.kExportData
                        BarMessage barData = ReadBar(pipeClient);

                        // For minute scales the time is pushed forward by one interval; interval 5
                        // turns 10:00 into 10:05. Daily and other scales keep the received time.
                        if (barScaleRead.Scale == WealthLab.BarScale.Minute)
                            barData.Time = barData.Time.AddMinutes(barScaleRead.BarInterval);

                        // With updateBars every received bar is kept. Otherwise IsFutureBar drops
                        // bars later than now, or bars that fall in the current day or month.
                        if (updateBars)
                        {
                            bars.Add(barData.Time, barData.Open, barData.High, barData.Low, barData.Close, barData.Volume);
                        }
                        else
                        {
                            bool bFutureBar = IsFutureBar(barScaleRead, barData.Time);
                            if (!bFutureBar)
                            {
                                bars.Add(barData.Time, barData.Open, barData.High, barData.Low, barData.Close, barData.Volume);
                            }
                        }
                        break;
                    case 9: //ProtocolDataBlock.kExportEOF
                        // The end message carries a four-byte status. Status 0 stops the loop, and
                        // a failed status read also leaves 0 and stops it; a nonzero status keeps
                        // the loop reading messages.
                        bool eRead = ReadBytes(pipeClient, 4, out bProtocol);
                        Int32 eStatus = 0;
                        if (eRead)
                        {
                            eStatus = BitConverter.ToInt32(bProtocol, 0);
                        }
                        if (eStatus == 0)
                        {
                            bContinue = false;
                        }
                        break;
                    default:
                        throw new UnknownMessageException(1009, "Invalid message response type");
                }
            }
        }
        catch (BarFormatException ex)
        {
            // A malformed bar is only logged, and the method falls through to return the bars
            // collected before it, so callers get a truncated series with no error. This catch
            // must come before the ProtocolException one because BarFormatException derives from
            // it.
            log.Debug("QuikConnector.ba " + ex.ErrorCode + " - " + ex.Message);
        }
        catch (ProtocolException ex)
        {
            log.Debug("QuikConnector.ba " + ex.ErrorCode + " - " + ex.Message);
            // Other protocol errors are rethrown as a plain Exception that carries only the
            // message, so callers lose the specific type and the ErrorCode.
            throw new Exception(ex.Message);
        }
        catch (Exception ex)
        {
            log.Debug(ex.TargetSite + " - " + ex.Message);
            throw new Exception(ex.Message);
        }
        finally
        {
            pipeClient.Dispose();
        }
        return bars;
    }

    /// <summary>
    /// Maps the requested scale to the scale part of the pipe name. Minute scales append the
    /// interval, so interval 15 gives scaleMin followed by 15. Tick uses the bare minute name, and
    /// any unlisted scale yields an empty part.
    /// </summary>
    private string GetScaleName(WealthLab.BarDataScale barScale)
    {
        string sCurScale;
        switch (barScale.Scale)
        {
            case WealthLab.BarScale.Tick:
                sCurScale = DataServerConstants.scaleMin;
                break;
            case WealthLab.BarScale.Minute:
                sCurScale = String.Format(DataServerConstants.scaleMin + "{0}", barScale.BarInterval);
                break;
            case WealthLab.BarScale.Daily:
                sCurScale = DataServerConstants.scaleDay;
                break;
            case WealthLab.BarScale.Weekly:
                sCurScale = DataServerConstants.scaleWeek;
                break;
            case WealthLab.BarScale.Monthly:
                sCurScale = DataServerConstants.scaleMonth;
                break;
            default:
                sCurScale = string.Empty;
                break;
        }
        return sCurScale;
    }

    private string GetPipeName(WealthLab.BarDataScale barScale, string classCode, string secCode, bool bRequestInfo)
    {
        string sCurScale = GetScaleName(barScale);
        string pipeName;
        if (bRequestInfo)
        {
            pipeName = String.Format ("@QuoteDs#{0}#{1}#{2}#Info", classCode, secCode, sCurScale);
        }
        else
        {
            pipeName = String.Format("@QuoteDs#{0}#{1}#{2}#Data", classCode, secCode, sCurScale);
        }
        return pipeName;
    }
    
    /// <summary>
    /// Judges bars against the local clock. Intraday bars count as future when later than now,
    /// daily bars when dated today, and monthly bars when in the current year and month. Weekly
    /// bars and any other non-intraday scale never count as future.
    /// </summary>
    private bool IsFutureBar(WealthLab.BarDataScale barScale, DateTime dCurTime)
    {
        if (barScale.IsIntraday)
        {
            if (dCurTime > System.DateTime.Now)
            {
                return true;
            }
        }
        else
        {
            switch (barScale.Scale)
            {
                case WealthLab.BarScale.Daily:
                    if (dCurTime.Date == System.DateTime.Now.Date)
                    {
                        return true;
                    }
                    break;
                case WealthLab.BarScale.Monthly:
                    if (dCurTime.Year == System.DateTime.Now.Year)
                    {
                        if (dCurTime.Month == System.DateTime.Now.Month)
                        {
                            return true;
                        }
                    }
                    break;
                default:
                    return false;
            }
        }
        return false;
    }	

    /// <summary>
    /// Reads an eight-byte Windows file time, converted to a UTC DateTime, then five eight-byte
    /// doubles in the order open, high, low, close, volume: 48 bytes in all. Each short read throws
    /// BarFormatException with its own code, from 2002 to 2007.
    /// </summary>
    private BarMessage ReadBar(NamedPipeClientStream pipeClient)
    {
        BarMessage barData = new BarMessage();
        byte[] bData;
        bool bRead = ReadBytes(pipeClient, sizeof(long), out bData);
        if (bRead)
        {
            long lTime = BitConverter.ToInt64(bData, 0);
            barData.Time = System.DateTime.FromFileTimeUtc(lTime);
        }
        else
        {
            throw new BarFormatException(2002, "Invalid message response date/time bar");
        }

        bool bOpen = ReadBytes(pipeClient, sizeof(double), out bData);
        if (bOpen)
        {
            barData.Open = BitConverter.ToDouble(bData, 0);
        }
        else
        {
            throw new BarFormatException(2003, "Invalid message response open");
        }

        bool bHigh = ReadBytes(pipeClient, sizeof(double), out bData);
        if (bHigh)
        {
            barData.High = BitConverter.ToDouble(bData, 0);
        }
        else
        {
            throw new BarFormatException(2004, "Invalid message response high");
        }

        bool bLow = ReadBytes(pipeClient, sizeof(double), out bData);
        if (bLow)
        {
            barData.Low = BitConverter.ToDouble(bData, 0);
        }
        else
        {
            throw new BarFormatException(2005, "Invalid message response low");
        }

        bool bClose = ReadBytes(pipeClient, sizeof(double), out bData);
        if (bClose)
        {
            barData.Close = BitConverter.ToDouble(bData, 0);
        }
        else
        {
            throw new BarFormatException(2006, "Invalid message response close");
        }

        bool bVolume = ReadBytes(pipeClient, sizeof(double), out bData);
        if (bVolume)
        {
            barData.Volume = BitConverter.ToDouble(bData, 0);
        }
        else
        {
            throw new BarFormatException(2007, "Invalid message response volume");
        }

        return barData;
    }

    /// <summary>
    /// Expects the two-byte marker 6, then a four-byte period. Period -3 means monthly, -2 weekly,
    /// -1 daily, and 0 tick with interval 1. Any other value, including those below -3, means
    /// minute bars with that value as the interval, so 15 gives 15-minute bars.
    /// </summary>
    private WealthLab.BarDataScale ReadScale(NamedPipeClientStream pipeClient)
    {
        byte[] bPeriodType;
        bool bPeriodTypeRead = ReadBytes(pipeClient, sizeof(short), out bPeriodType);
        if (!bPeriodTypeRead || BitConverter.ToInt16(bPeriodType, 0) != 6)
        {
            throw new ScaleHeaderException(1006, "Invalid message response period type");
        }

        Int32 Period = 0;
        bool bPeriodRead = ReadBytes(pipeClient, sizeof(Int32), out bPeriodType);
        if (bPeriodRead)
        {
            Period = BitConverter.ToInt32(bPeriodType, 0);
        }
        else
        {
            throw new ScaleHeaderException(1007, "Invalid message response period");
        }

        WealthLab.BarDataScale barScale = new WealthLab.BarDataScale();
        switch (Period)
        {
            case -3:
                barScale.Scale = WealthLab.BarScale.Monthly;
                break;
            case -2:
                barScale.Scale = WealthLab.BarScale.Weekly;
                break;
            case -1:
                barScale.Scale = WealthLab.BarScale.Daily;
                break;
            case 0:
                barScale.Scale = WealthLab.BarScale.Tick;
                barScale.BarInterval = 1;
                break;
            default:
                barScale.Scale = WealthLab.BarScale.Minute;
                barScale.BarInterval = Period;
                break;
        }
        return barScale;
    }

    /// <summary>
    /// Expects marker 2, then a two-byte length, then that many bytes decoded with
    /// Encoding.Default. A length of 0 yields an empty name. A negative length makes the array
    /// allocation in ReadBytes throw, which LoadBars rethrows as a plain Exception.
    /// </summary>
    private string ReadSecurityName(NamedPipeClientStream pipeClient)
    {
        byte[] bProtocol;
        bool bCodeLengthType = ReadBytes(pipeClient, sizeof(short), out bProtocol);
        if (!bCodeLengthType || BitConverter.ToInt16(bProtocol, 0) != 2)
        {
            throw new SecurityNameException(1003, "SecurityCodeProtocol type not kCodeLength");
        }

        short nCodeLength = 0;
        bool bCodeLengthRead = ReadBytes(pipeClient, sizeof(short), out bProtocol);
        if (bCodeLengthRead)
        {
            nCodeLength = BitConverter.ToInt16(bProtocol, 0);
        }
        else
        {
            throw new SecurityNameException(1004, "Invalid message response code length");
        }

        string sSymbol = null;
        bool bSymbolRead = ReadBytes(pipeClient, nCodeLength, out bProtocol);
        if (bSymbolRead)
        {
            sSymbol = System.Text.Encoding.Default.GetString(bProtocol);
        }
        else // Got invalid response
        {
            throw new SecurityNameException(1005, "Invalid message response security code");
        }

        return sSymbol;
    }

    /// <summary>
    /// The header must open with the two-byte value 1, then the value 2. Anything else, or a short
    /// read, throws HandshakeException with code 1001 or 1002.
    /// </summary>
    private void ReadHandshake(NamedPipeClientStream pipeClient)
    {
        byte[] bProtocol;
        bool bCommandType = ReadBytes(pipeClient, sizeof(short), out bProtocol);
        if (!bCommandType || BitConverter.ToInt16(bProtocol, 0) != 1)
        {
            throw new HandshakeException(1001, "CommandProtocol type not kRequestType");
        }

        bool bAccessLevel = ReadBytes(pipeClient, sizeof(short), out bProtocol);
        if (!bAccessLevel || BitConverter.ToInt16(bProtocol, 0) != 2)
        {
            throw new HandshakeException(1002, "Invalid message response aceess level");
        }
    }

    /// <summary>
    /// Loops because one pipe Read may return fewer bytes than asked. It stops when the count is
    /// reached or when Read returns 0 at end of stream. Success means an exact fill only, so a pipe
    /// closed after 3 of 8 bytes gives false. Exceptions from Read still propagate after the
    /// finally block runs.
    /// </summary>
    private bool ReadBytes(NamedPipeClientStream pipeClient, int nCount, out byte[] bRequest)
    {
        bool success = false;
        bRequest = new byte[nCount];
        int readed = 0;
        try
        {
            int read;
            while (readed < nCount && (read = pipeClient.Read(bRequest, readed, nCount - readed)) > 0)
                readed += read;
        }
        finally
        {
            success = readed == nCount;
        }
        return success;
    }
}
