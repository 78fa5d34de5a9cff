/*
 * Round-trips a JSON string with non-ASCII characters through Encry and Decrypt for each listed
 * encryption type. It does this once from the string and once from its UTF-8 bytes, using two
 * freshly generated triple-DES keys in the client info.
 */
using System.Text;
using EDA_Frame.HttpClient;
using Xunit;

namespace EDAFrame.Http.Tests
{
    public class ServiceBytesPwdHelperTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(5)]
        [InlineData(6)]
        public void EncryThenDecryptGivesTheTextBack(short encryType)
        {
            HttpClientInfo info = new HttpClientInfo
            {
                tripleDesKey = ServiceBytesPwdHelper.Generate3DesKey(),
                speTripleDesKey = ServiceBytesPwdHelper.Generate3DesKey()
            };
            string text = "{\"Name\":\"板 ü\"}";

            Assert.Equal(text, ServiceBytesPwdHelper.Decrypt(ServiceBytesPwdHelper.Encry(text, encryType, info), encryType, info));
            Assert.Equal(text, ServiceBytesPwdHelper.Decrypt(ServiceBytesPwdHelper.Encry(Encoding.UTF8.GetBytes(text), encryType, info), encryType, info));
        }
    }
}
