/*
 * Checks the bool converter both ways: each form the server uses reads as the expected bool, and
 * true is written as 1.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;
using Xunit;

namespace Hope.Tests
{
    // MainLoader makes BoolJsonConverter global: the server sends and reads bools as 1/0.
    public class JsonConverterTests
    {
        private class Flags
        {
            public bool is_maintenance;
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new BoolJsonConverter() } };

        [Theory]
        [InlineData("{\"is_maintenance\":1}", true)]
        [InlineData("{\"is_maintenance\":0}", false)]
        [InlineData("{\"is_maintenance\":\"1\"}", true)]
        [InlineData("{\"is_maintenance\":true}", true)]
        public void BoolsAreReadFromTheServersForms(string json, bool expected)
        {
            // The quoted "1" and a JSON true both read as true, as well as the plain 1.
            Assert.Equal(expected, JsonConvert.DeserializeObject<Flags>(json, Settings).is_maintenance);
        }

        [Fact]
        public void BoolsAreWrittenAsOneOrZero()
        {
            // The number 1 is written, not true, so the server reads its own form back.
            Assert.Equal("{\"is_maintenance\":1}", JsonConvert.SerializeObject(new Flags { is_maintenance = true }, Settings));
        }
    }
}
