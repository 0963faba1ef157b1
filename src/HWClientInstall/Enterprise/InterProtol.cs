/*
 * Holds shared endpoint constants, a message payload shape, two remoting objects that hand
 * incoming strings to a static callback, and helpers that turn objects into XML text and back. A
 * caller sets the static SendMessageEvent handler, and a later remote SendMessage call runs it and
 * returns its string reply. The two remoting classes have identical bodies but separate static
 * handlers, so setting one does not affect the other.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace HWClientInstall.Enterprise
{
    public class InterProtol
    {
        /// <summary>
        /// Kept as a string, and the same port and URI values also appear in InterProtolSender.
        /// </summary>
        public static readonly string ServerPort = "1152";
        public static readonly string ServerUri = "HWServer";
    }

    public class InterProtolSender
    {
        public static readonly string ServerPort = "1152";
        public static readonly string ServerUri = "HWServer";
    }


    public class FromCommunicationRemotingDataInfo
    {
        public int downloadSize { get; set; }
        public int downloadTotalSize { get; set; }
        public string speed { get; set; }
        public int bRet { get; set; }
        public string message { get; set; }
    }



    public class FromCommunicationRemotingData : MarshalByRefObject
    {
        public delegate string SendMessageHandler(object sender, string e);
        /// <summary>
        /// Static, so one handler serves every instance of this class in the application domain.
        /// </summary>
        private static SendMessageHandler receiveMessage;

        public static event SendMessageHandler SendMessageEvent
        {
            add
            {
                receiveMessage = value;
            }
            remove
            {
                receiveMessage -= value;
            }
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(XmlNamespace = "MessageMarshal", SoapAction = "MessageMarshal#SendMessage")]
        public string SendMessage(string information)
        {

            // With no handler set, callers get an empty string, not null.
            string ret = "";
            if (receiveMessage != null)
            {
                ret = receiveMessage(this, information);
            }
            return ret;
        }

        /// <summary>
        /// Returning null gives the remoted object an unlimited lease, so remoting does not
        /// disconnect it after idle time.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

      public class ToCommunicationRemotingData : MarshalByRefObject
    {
        public delegate string SendMessageHandler(object sender, string e);
        private static SendMessageHandler receiveMessage;

        public static event SendMessageHandler SendMessageEvent
        {
            add
            {
                receiveMessage = value;
            }
            remove
            {
                receiveMessage -= value;
            }
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(XmlNamespace = "MessageMarshal", SoapAction = "MessageMarshal#SendMessage")]
        public string SendMessage(string information)
        {

            string ret = "";
            if (receiveMessage != null)
            {
                ret = receiveMessage(this, information);
            }
            return ret;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }



      public class SerializerTool
      {


          /// <summary>
          /// 从字符串中反序列化对象
          /// </summary>
          public static T DeserializeObjectFromFile<T>(string xml)
          {
              // Malformed text makes Deserialize throw InvalidOperationException.
              XmlSerializer serializer = new XmlSerializer(typeof(T));
              // Despite the method name, the argument is XML text, not a path. A document carrying
              // a DTD is rejected with XmlException, and no external resources are resolved.
              XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
              using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
              {
                  return (T)serializer.Deserialize(reader);
              }
          }


          /// <summary>
          /// Produces the XML text that DeserializeObjectFromFile&lt;T&gt; reads back; StringWriter
          /// reports UTF-16, so the XML declaration names utf-16.
          /// </summary>
          public static string SerializeObjectFromFile<T>(T target)
          {
              XmlSerializer serializer = new XmlSerializer(typeof(T));
              using (StringWriter writer = new StringWriter())
              {
                  serializer.Serialize(writer, target);
                  return writer.ToString();
              }
          }




      }
}
