/*
 * Reads and writes objects of type T as XML through XmlSerializer, to and from a file or a string.
 * Each method builds its own serializer for typeof(T) and disposes its stream or reader before
 * returning.
 */
using System.IO;
using System.Xml.Serialization;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public class SerializerFactory<T>
    {
        /// <summary>
        /// 从XML文件加载指定类型对象
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public T Load(string strFileName)
        {
            // The file must exist, since FileMode.Open throws otherwise. A document that does not
            // match T makes Deserialize throw InvalidOperationException.
            using (Stream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                return (T)xs.Deserialize(stream);
            }
        }

        /// <summary>
        /// 从XML字符串加载指定类型对象
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public T LoadFromString(string builder)
        {
            using (StringReader stream = new StringReader(builder))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                return (T)xs.Deserialize(stream);
            }
        }

        /// <summary>
        /// 将给定对象序列化字符串
        /// </summary>
        /// <param name="targe"></param>
        /// <returns></returns>
        public string Save(T targe)
        {
            // StringWriter writes UTF-16, so the XML declaration in the returned string names
            // utf-16.
            using (StringWriter stream = new StringWriter())
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(stream, targe);
                return stream.ToString();
            }
        }

        /// <summary>
        /// 将给定对象序列化到XML文件
        /// </summary>
        /// <param name="targe"></param>
        /// <param name="strFileName"></param>
        public void Save(T targe, string strFileName)
        {
            // FileMode.Create truncates an existing file, so the file ends up holding only the new
            // document.
            using (Stream stream = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(stream, targe);
            }
        }
    }
}
