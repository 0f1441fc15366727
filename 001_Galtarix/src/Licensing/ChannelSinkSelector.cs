using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.Remoting.Channels;
using Galtarix.SAL.Common;

namespace Galtarix.Licensing
{
    /// <summary>
    /// Custom remoting formatter sink provider that automatically selects either the SOAP or Remoting serialization formats depending on the remoting object URL path.
    /// </summary>
    internal class ChannelSinkSelector : IClientFormatterSinkProvider
    {
        // Store the url paths for the binary serialized custom sinks
        private static readonly string[] binaryPaths =
        {
            StringDecoder.Decode("ᒘᒵᓒᓌᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗ"),
            StringDecoder.Decode("ᒘᒵᓒᓌᒲᓗᓝᓎᓛᓏᓊᓌᓎ"),
            StringDecoder.Decode("ᒘᒲᒯᓘᓘ")
        };

        // Store the providers for each type of serialization format.
        private readonly IClientChannelSinkProvider soapProvider;
        private readonly IClientChannelSinkProvider binaryProvider;

        // Store whether we will use SOAP serialization or .Net Remoting serialization for this call.
        private bool useSoap = true;

        /// <summary>
        /// Both providers are built with the same properties so the two formats behave alike apart
        /// from the wire format.
        /// </summary>
        public ChannelSinkSelector()
        {
            IDictionary remotingProperties = new ListDictionary();
            remotingProperties.Add(StringDecoder.Decode("ᓒᓗᓌᓕᓞᓍᓎᒿᓎᓛᓜᓒᓘᓗᓜ"), false);
            soapProvider = new System.Runtime.Remoting.Channels.SoapClientFormatterSinkProvider(remotingProperties, null);
            binaryProvider = new BinaryClientFormatterSinkProvider(remotingProperties, null);
        }

        /// <summary>
        /// The format is chosen again on each call; a null URL keeps the SOAP default.
        /// </summary>
        public IClientChannelSink CreateSink(IChannelSender oChannelSender, string strUrl, object oRemoteChannelData)
        {
            using (var oLog = new SAKdbLog())
            {
                // Reset first so a binary choice from an earlier call does not carry over to this
                // URL.
                useSoap = true;

                if (strUrl != null)
                {
                    Uri oUri = new Uri(strUrl);
                    oLog.LogVariable(StringDecoder.Decode("ᒪᓋᓜᓘᓕᓞᓝᓎᒹᓊᓝᓑ"), oUri.AbsolutePath);

                    foreach (string strPath in binaryPaths)
                    {
                        // Only the URL path is compared, and it must match exactly and with the
                        // same case; host, port and query play no part.
                        if (oUri.AbsolutePath.CompareTo(strPath) == 0)
                        {
                            useSoap = false;
                            break;
                        }
                    }
                }

                if (useSoap)
                {
                    oLog.Log(StringDecoder.Decode("ᒼᒸᒪᒹ"));
                    return soapProvider.CreateSink(oChannelSender, strUrl, oRemoteChannelData);
                }
                else
                {
                    oLog.Log(StringDecoder.Decode("ᒫᒲᒷᒪᒻᓂ"));
                    return binaryProvider.CreateSink(oChannelSender, strUrl, oRemoteChannelData);
                }
            }
        }

        /// <summary>
        /// Next follows the format picked by the latest CreateSink call, so its value depends on
        /// the call order.
        /// </summary>
        public IClientChannelSinkProvider Next
        {
            get
            {
                return useSoap ? soapProvider.Next : binaryProvider.Next;
            }
            set
            {
                // The next provider is set on both inner providers so either format can be picked
                // later and still forward along the same chain.
                soapProvider.Next = value;
                binaryProvider.Next = value;
            }
        }
    }
}
