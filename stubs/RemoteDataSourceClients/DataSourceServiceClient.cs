// Stand-in for the web-service client of the server and online data sources: instead of asking
// the service, it reads what the service would answer from an XML file, the one that the data
// source's Server setting names. Its root holds one element an answer: DataSourceInfo,
// DataSourceDetailInfo and LoginInfo, each in the XML form of the type asked for.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RemoteDataSourceClients
{
    public class DataSourceServiceClient<TInfo, TDetail>
        where TInfo : class
        where TDetail : class
    {
        private readonly string path;

        public DataSourceServiceClient(string path)
        {
            this.path = path;
        }

        public TDetail GetDataSourceDetailInfo()
        {
            return this.Read<TDetail>("DataSourceDetailInfo");
        }

        public TInfo GetDataSourceInfo()
        {
            return this.Read<TInfo>("DataSourceInfo");
        }

        /// <summary>
        /// The answer kept under the element; null when the file has none.
        /// </summary>
        public T Read<T>(string element)
            where T : class
        {
            XElement answer = XDocument.Load(this.path).Root.Elements(element).FirstOrDefault();
            if (answer == null)
            {
                return null;
            }

            using (var reader = answer.CreateReader())
            {
                return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(element)).Deserialize(reader);
            }
        }
    }
}
