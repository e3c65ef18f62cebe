/*
 * Checks MyLibrary's string, number, enum and date conversion extensions with plain xUnit facts
 * and no host. One fact covers normal results, including dates in the Taiwan calendar. One covers
 * the types GetDataByType returns, and one covers the defaults given for text that cannot be read.
 */
using System;
using MyLibrary;
using Xunit;

namespace MyLibrary.Utility.Tests
{
    public class ValueConversionTests
    {
        [Fact]
        public void StringsAndDatesConvertIncludingTheTaiwanCalendar()
        {
            // Here "中" counts as two bytes. "中A" is 3 bytes, so it is padded with two spaces to
            // reach 5. In "中文" the second character would make 4 bytes, so the result is cut to
            // "中", and at 2 bytes it is not padded up to 3.
            Assert.Equal("中A  ", "中A".FixLengthByBytes(5));
            Assert.Equal("中", "中文".FixLengthByBytes(3));
            Assert.Equal("00042", "42".FixLength(5, true, '0'));
            // 12.345 becomes 12.35, so the midpoint rounds away from zero; banker's rounding would
            // give 12.34. The next line shows that GetInt truncates "3.7" to 3 instead of rounding
            // it.
            Assert.Equal(12.35m, "12.345".GetDecimal(2));
            Assert.Equal(3, "3.7".GetInt());
            Assert.True("Y".GetBoolean());
            Assert.Equal(EnumExt.ConfigEnum.DateCulture, EnumExt.GetEnum<EnumExt.ConfigEnum>("DateCulture"));

            DateTime parsed;
            // Taiwan year 101 is 101 + 1911 = 2012. ToTaiwanCalendar maps the date back the same
            // way.
            Assert.True(DateTimeExt.IsValidDateTime("101/01/31", out parsed));
            Assert.Equal(new DateTime(2012, 1, 31), parsed);
            Assert.Equal("2012/01/31", "101/01/31".GetValidDateString());
            Assert.Equal("101/01/31", new DateTime(2012, 1, 31).ToTaiwanCalendar("yyy/MM/dd"));
        }

        [Fact]
        public void GetDataByTypeGivesTheRequestedType()
        {
            Assert.Equal((short)7, "7".GetDataByType(typeof(short)));
            Assert.Equal(5000000000L, "5000000000".GetDataByType(typeof(long)));
            Assert.Equal(2.5d, "2.5".GetDataByType(typeof(double)));
            Assert.Equal(1.5f, "1.5".GetDataByType(typeof(float?)));
            Assert.Null(DBNull.Value.GetDataByType(typeof(int?)));
            Assert.Equal(0, DBNull.Value.GetDataByType(typeof(int)));
        }

        [Fact]
        public void UnreadableTextFallsBackToDefaults()
        {
            Assert.Equal(0, "abc".GetInt());
            Assert.Equal(DateTime.MinValue, "not a date".GetDateTime());
            Assert.Null("not a date".GetDateTimeNullable());
            Assert.False("not a date".GetYMD().IsValid);
            Assert.Equal(string.Empty, "2012/02/30".GetValidDateString());
            Assert.Equal(string.Empty, "10:30".GetValidDateString());
            Assert.Equal(string.Empty, "2012/01/31".GetValidTimeString());
            // 70000 is above short's maximum of 32767, so the conversion throws, while unreadable
            // "abc" falls back to 0.
            Assert.Throws<OverflowException>(() => "70000".GetDataByType(typeof(short)));
            Assert.Equal(default(EnumExt.ConfigEnum), EnumExt.GetEnum<EnumExt.ConfigEnum>("NoSuchKey"));
        }
    }
}
