/*
 * Checks that a list survives an XML round trip through the serializer and that empty or
 * whitespace-only input is rejected.
 */
using System;
using System.Collections.Generic;
using Autodesk.Common.Runtime.Serialization;
using Xunit;

namespace Autodesk.Common.Tests
{
    public class DataContractSerializerTests
    {
        [Fact]
        public void RoundTripsValueThroughXml()
        {
            var xml = DataContractSerializer.SerializeAsXmlString(new List<string> { "a", "b" });

            Assert.Equal(new[] { "a", "b" }, DataContractSerializer.DeserializeFromXmlString<List<string>>(xml));
        }

        [Fact]
        public void RejectsEmptyOrWhitespaceData()
        {
            // Empty and whitespace-only data are both treated as missing and throw
            // ArgumentNullException, not a parse error.
            Assert.Throws<ArgumentNullException>(() => DataContractSerializer.DeserializeFromXmlString<string>(""));
            Assert.Throws<ArgumentNullException>(() => DataContractSerializer.DeserializeFromXmlString<string>(" \n"));
        }
    }
}
