/*
 * Round-trip tests for CoderDecoderClass. Each coding of a string must decode back to it, and a
 * changed V8 text must fail its check. Maps written by make_stream must parse back, and the
 * percent escapes and Caesar shift must undo. Instances made with 6 escape differently from
 * default ones, so each call is pinned to one kind of instance.
 */
using System;
using System.IO;
using System.Text;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    // L2: CoderDecoderClass.
    public class CodingTests
    {
        /// <summary>
        /// The text mixes the signs the codings must carry: ampersand, equals, brackets, slash,
        /// percent, space and a non-ASCII letter.
        /// </summary>
        const string Text = "SN=12&Name=A.B (x/y) 50% \u00fc";

        [Theory]
        [InlineData(CodeType.Type1)]
        [InlineData(CodeType.V8)]
        [InlineData(CodeType.V8s)]
        public void CodeString_then_DecodeString_gives_the_text_back(CodeType nType)
        {
            // The coded form must not show the plain field name, so a coding that passes the text
            // through unchanged fails here.
            string strCoded = CoderDecoderClass.CodeString(nType, Text);
            Assert.DoesNotContain("Name", strCoded);
            Assert.Equal(Text, CoderDecoderClass.DecodeString(nType, strCoded));
        }

        [Fact]
        public void A_V8_text_with_one_character_changed_fails_its_check()
        {
            string strCoded = CoderDecoderClass.CodeString(CodeType.V8, Text);
            int n = strCoded.Length - 3;
            // Puts 'a' as the third character from the end, or 'b' if it already is 'a', so
            // exactly one character always changes. The check then makes DecodeString return an
            // empty string.
            string strChanged = strCoded.Substring(0, n) + (strCoded[n] == 'a' ? 'b' : 'a') + strCoded.Substring(n + 1);
            Assert.Equal("", CoderDecoderClass.DecodeString(CodeType.V8, strChanged));
        }

        [Fact]
        public void make_stream_then_parse_stream_gives_the_map_back_and_keeps_the_last_value_uncut()
        {
            // A value of many signs, each escaped to five characters.
            var map = new StringToStringDictionary();
            map.Add("List", "(1, 2, 3, 4, 5, 6, 7, 8, 9);");
            char[] arrOut = null;
            int nLen = 0;
            Assert.True(new CoderDecoderClass(6).make_stream(ref map, ref arrOut, ref nLen, true, CodeType.Type1, null, null));
            var mapRead = new StringToStringDictionary();
            Assert.True(new CoderDecoderClass(6).parse_stream(arrOut, nLen, ref mapRead, true, CodeType.Type1, null));
            Assert.Equal("(1, 2, 3, 4, 5, 6, 7, 8, 9);", mapRead["List"]);

            map.Add("ID", "7");
            // The second write adds "ID" to the same map, plus a trailing "Notes" value holding &
            // and =. Reading that value back whole shows the last value is not split at those
            // signs.
            Assert.True(new CoderDecoderClass(6).make_stream(ref map, ref arrOut, ref nLen, true, CodeType.Type1, "Notes", "a=1&b=2"));
            // The Stream overload of parse_stream is given "GetDataNotes" as the text that must
            // come before the data, so the test writes it in front.
            var stream = new MemoryStream(Encoding.ASCII.GetBytes("GetDataNotes" + new string(arrOut, 0, nLen)));
            Assert.True(new CoderDecoderClass(6).parse_stream("GetDataNotes", stream, ref mapRead, true, CodeType.Type1, "Notes"));
            Assert.Equal("7", mapRead["ID"]);
            Assert.Equal("a=1&b=2", mapRead["Notes"]);

            // A reply that does not start with that text is refused with false.
            var wrong = new MemoryStream(Encoding.ASCII.GetBytes("Refused"));
            Assert.False(new CoderDecoderClass(6).parse_stream("GetDataNotes", wrong, ref mapRead, true, CodeType.Type1, null));
        }

        [Fact]
        public void StringToMap2_skips_tabs_and_ends_pairs_at_line_ends()
        {
            var map = new StringToStringDictionary();
            // "a\t= 1" must give "1", and bare line ends end pairs as & does. "%0032" reads as
            // "2", and "e=" gives an empty value.
            string str = "a\t= 1\r\nb=%0032\nc=3&e=&d=4";
            Assert.True(new CoderDecoderClass(6).StringToMap2(str.ToCharArray(), str.Length, ref map));
            Assert.Equal("1", map["a"]);
            Assert.Equal("2", map["b"]);
            Assert.Equal("3", map["c"]);
            Assert.Equal("", map["e"]);
            Assert.Equal("4", map["d"]);

            var map1 = new StringToStringDictionary();
            string str1 = "x=%41%42&y=z";
            Assert.True(new CoderDecoderClass().StringToMap(str1.ToCharArray(), str1.Length, ref map1, null));
            Assert.Equal("AB", map1["x"]);
        }

        [Fact]
        public void HTTPEscape_and_CaesarShift_are_undone_by_their_decoders()
        {
            var cod6 = new CoderDecoderClass(6);
            // The instance made with 6 writes four hex digits after %, the default instance two.
            Assert.Equal("a%0020b%20AC", cod6.HTTPEscape("a b\u20ac"));
            Assert.Equal("a b\u20ac", cod6.HTTPUnEscape2("a%0020b%20AC"));
            var cod0 = new CoderDecoderClass();
            Assert.Equal("a%20b%26", cod0.HTTPEscape("a b&"));
            Assert.Equal("a b&", cod0.HTTPUnEscape2("a%20b%26"));

            string strShifted = cod0.Code_CaesarShift("Serial 5501");
            Assert.NotEqual("Serial 5501", strShifted);
            Assert.Equal("Serial 5501", cod0.DeCode_CaesarShift(strShifted));
        }
    }
}
