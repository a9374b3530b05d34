/*
 * Tests two parsing rules: how DelimitedList turns text into an item list and back, and how
 * QUIKDataSetSettings.Deserialize reads the symbols string out of a SOAP envelope.
 */
using System.Runtime.Serialization;
using MileVio.QUIKStaticData;
using Xunit;

namespace QUIKStaticData.Tests
{
    public class RuleTests
    {
        [Fact]
        public void DelimitedListSplitsDropsEmptiesAndDuplicatesAndSorts()
        {
            DelimitedList list = new DelimitedList("SBER,,GAZP\r\nSBER\nAFLT,");

            // Commas and line breaks both split the text, empty pieces and the repeated SBER are
            // dropped, and Items keeps first-seen order.
            Assert.Equal(new[] { "SBER", "GAZP", "AFLT" }, list.Items);
            // With SortOnOutput still at its default, ToString sorts the items.
            Assert.Equal("AFLT,GAZP,SBER", list.ToString());

            list.SortOnOutput = false;
            // SetFromText replaces the earlier items, and with sorting off ToText keeps the input
            // order.
            list.SetFromText("B,A");
            Assert.Equal("B,A", list.ToText());
        }

        private const string Envelope = "<SOAP-ENV:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
            "xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>{0}</SOAP-ENV:Body></SOAP-ENV:Envelope>";

        private static string Symbols(string body)
        {
            return ((QUIKDataSetSettings)QUIKDataSetSettings.Deserialize(string.Format(Envelope, body))).GetSymbols();
        }

        [Fact]
        public void DeserializeFollowsHrefAndReadsNullAndMissingSymbols()
        {
            // The href is resolved by id to the later string element.
            Assert.Equal("SBER,", Symbols("<a1:QUIKDataSetSettings id=\"ref-1\" xmlns:a1=\"urn:x\"><symbols href=\"#ref-3\"/></a1:QUIKDataSetSettings>" +
                "<SOAP-ENC:string id=\"ref-3\" xmlns:SOAP-ENC=\"urn:enc\">SBER,</SOAP-ENC:string>"));
            // An href whose id is not in the body reads as null, as does xsi:null.
            Assert.Null(Symbols("<a1:QUIKDataSetSettings xmlns:a1=\"urn:x\"><symbols href=\"#ref-9\"/></a1:QUIKDataSetSettings>"));
            Assert.Null(Symbols("<a1:QUIKDataSetSettings xmlns:a1=\"urn:x\"><symbols xsi:null=\"1\"/></a1:QUIKDataSetSettings>"));
            // A missing symbols element gives an empty string, not null.
            Assert.Equal(string.Empty, Symbols("<a1:QUIKDataSetSettings xmlns:a1=\"urn:x\"/>"));
        }

        [Fact]
        public void DeserializeRejectsStringWithoutSettings()
        {
            Assert.Throws<SerializationException>(() => Symbols("<other/>"));
        }
    }
}
