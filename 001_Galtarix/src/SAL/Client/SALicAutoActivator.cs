/*
 * Talks to an auto activation server in two ways. ValidateWithTemp posts the serial number,
 * product code and machine ID as a hand-built JSON body over HTTP and reads back a flat JSON
 * reply. The code path pings a service proxy and asks it to generate an activation code. The ping
 * and the code request both retry on any exception, sleeping TimeBetweenRetries milliseconds
 * between attempts and rethrowing once Retries attempts have failed. Nonzero server return codes
 * are mapped to resource messages and raised as client exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using Galtarix.Licensing;
using Galtarix.SAL.Client.com.galtarix.activation;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;

namespace Galtarix.SAL.Client
{
    /// <summary>
    /// Encapsulates an auto activation server.
    /// </summary>
    public partial class SALicAutoActivator
    {
        /// <summary>
        /// MAJOR_VERSION and MINOR_VERSION, which stays 0, are sent with every code request and
        /// also form the Version built by the obsolete wrapper.
        /// </summary>
        private int MAJOR_VERSION = 10;
        private int MINOR_VERSION;

        #region Public properties

        /// <summary>
        /// The number of retries attempted contacting the auto activation server.
        /// Defaults to 3 retries.
        /// </summary>
        public int Retries = 3;

        /// <summary>
        /// The number of milliseconds between retries.
        /// Defaults to 1 second.
        /// </summary>
        public int TimeBetweenRetries = 1000;

        #endregion

        public bool ValidateWithTemp(string serialNumber, string productCode, string machineId)
        {
            HttpContent content = null;
            content = new StringContent(StringDecoder.Decode("ᓤᒋᓜᓎᓛᓒᓊᓕᒷᓞᓖᓋᓎᓛᒋᒣᒋ") + serialNumber + StringDecoder.Decode("ᒋᒕᒋᓙᓛᓘᓍᓞᓌᓝᒬᓘᓍᓎᒋᒣᒋ") + productCode + StringDecoder.Decode("ᒋᒕᒋᓖᓊᓌᓑᓒᓗᓎᒲᓍᒋᒣᒋ") + machineId + StringDecoder.Decode("ᒋᓦ"));
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(StringDecoder.Decode("ᓊᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒘᓓᓜᓘᓗ"));
            // The base address comes from the engine's URL with a fixed path segment removed, so
            // GetAutoActivationEngine, with its ping and retries, must succeed before any HTTP
            // request is sent.
            var client = new HttpClient() { BaseAddress = new Uri(GetAutoActivationEngine().Url.Replace(StringDecoder.Decode("ᒘᒪᓞᓝᓘᒪᓌᓝᒼᓟᓛᒗᓊᓜᓖᓡ"), "")), DefaultRequestHeaders = { Accept = { new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(StringDecoder.Decode("ᓊᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒘᓓᓜᓘᓗ")) } } };
            // Result blocks the calling thread until the POST completes, and a transport failure
            // surfaces as an exception rather than a false return.
            var response = client.PostAsync(StringDecoder.Decode("ᒘᓊᓙᓒᒘᒪᓌᓝᓒᓟᓊᓝᓎᒘᓟᓊᓕᓒᓍᓊᓝᓎᓠᓒᓝᓑᓝᓎᓖᓙ"), content).Result;

            // A non-success HTTP status returns false; only a successful response carrying a
            // nonzero error code throws.
            if (response.IsSuccessStatusCode)
            {
                // A reply missing either key throws KeyNotFoundException, and a value that does
                // not parse throws FormatException; neither is caught here.
                Dictionary<string, string> values = GetValueFromJson(response.Content.ReadAsStringAsync().Result);
                bool isValid = Boolean.Parse(values[StringDecoder.Decode("ᓛᓎᓜᓙᓘᓗᓜᓎ")]);
                int returnCode = Int32.Parse(values[StringDecoder.Decode("ᓎᓛᓛᓘᓛᒬᓘᓍᓎ")]);
                if (returnCode != 0)
                {
                    // For example, return code 5 builds a message from 5 and the server's message
                    // value through the format string, then throws it as MinLicUtilityErr even
                    // though a validity flag was also parsed.
                    string sErrorMessage = string.Format(StringDecoder.Decode("ᓤᒙᓦᒉᒣᒉᓤᒚᓦ"), returnCode, values[StringDecoder.Decode("ᓎᓛᓛᓘᓛᒶᓎᓜᓜᓊᓐᓎ")]);
                    throw new SALicClientException(this, SALicErrorCodes.MinLicUtilityErr, sErrorMessage, "");
                }
                return isValid;
            }

            return false;
        }

        /// <summary>
        /// This method is obsolete. Use <see cref="RequestActivationCode2"/> instead.
        /// </summary>
        /// <exclude/>
        [Obsolete("This method is obsolete. Call RequestActivationCode2 instead.", true)]
        public string RequestActivationCode(string strSerialNumber, string strProductCode, string strMachineId, bool bIsHardware)
        {
            // The Obsolete attribute with error set to true stops callers from compiling against
            // this method; it forwards with Version(10, 0) built from the version fields.
            return RequestActivationCode2(strSerialNumber, strProductCode, strMachineId, bIsHardware,
                new Version(MAJOR_VERSION, MINOR_VERSION));
        }

        #region Private methods

        private string GetHardwareActivationCode(AutoActSvr oAutoActivationEngine, string strSerialNumber)
        {
            // An empty serial number is rejected before any server call; a hardware code is
            // requested with an empty product code and machine ID.
            if (strSerialNumber.Length == 0)
            {
                throw new SALicClientException(this, SALicErrorCodes.UtilNoDongleError);
            }

            return GenerateCode(oAutoActivationEngine, strSerialNumber, string.Empty, string.Empty);
        }

        private string GetSoftwareActivationCode(AutoActSvr oAutoActivationEngine, string strSerialNumber, string strProductCode, string strMachineID)
        {
            if (string.IsNullOrEmpty(strMachineID))
            {
                throw new SALicClientException(this, SALicErrorCodes.UtilNoMachineIDError);
            }

            // The pattern is tested against the serial as the caller passed it, and only
            // afterwards are serial and product code upper-cased; the machine ID is sent
            // unchanged.
            var serialNumberRegExp = new Regex(StringDecoder.Decode("ᓇᓄᓊᒖᓣᒪᒖᓃᓆᓤᒛᓦᓄᒙᒖᒢᓆᓤᒞᒕᒝᒡᓦᒍ"));
            if (!serialNumberRegExp.Match(strSerialNumber).Success)
            {
                throw new SALicClientException(this, SALicErrorCodes.ActivationInvalidSerialNumber, strSerialNumber);
            }

            return GenerateCode(oAutoActivationEngine, strSerialNumber.ToUpper(), strProductCode.ToUpper(), strMachineID);
        }

        private string GenerateCode(AutoActSvr oAutoActivationEngine, string strSerialNumber, string strProductCode, string strMachineID)
        {
            // The service fills iReturnCode and strError by ref. A call that returns normally ends
            // the loop even when the code is nonzero, and only exceptions are retried.
            int iAttempts = 0;
            int iReturnCode = 0;
            string strError = string.Empty;
            var strResult = string.Empty;

            while (true)
            {
                try
                {
                    strResult = oAutoActivationEngine.GenerateActivationCode2(strSerialNumber, strProductCode,
                                                                              strMachineID, MAJOR_VERSION, MINOR_VERSION,
                                                                              ref iReturnCode, ref strError);

                    ResourceManager resMan = new SAResourceManager(typeof(SALicClntRes));
                    // The resource key is a fixed prefix plus the numeric code; when a message
                    // exists for it, that message replaces the server's own error text.
                    string errorMessage = resMan.GetString(StringDecoder.Decode("ᒪᒬᒽᒲᒿᒪᒽᒲᒸᒷᓈᒮᒻᒻᓈ") + iReturnCode.ToString()) ?? String.Empty;
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // For codes 6000 and 6001 a regular expression pulls a value from the
                        // server's original text, and its first group is appended to the resource
                        // message after a separator. When there is no match, the resource message
                        // is used alone.
                        if (iReturnCode == 6001 || iReturnCode == 6000)
                        {
                            string expression = (iReturnCode == 6001)
                                ? StringDecoder.Decode("ᒾᓗᓔᓗᓘᓠᓗᒉᒮᓡᓌᓎᓙᓝᓒᓘᓗᒣᒉᒑᒗᒓᒒ")
                                : StringDecoder.Decode("ᒾᓗᓔᓗᓘᓠᓗᒉᒬᒸᒶᒉᒮᓡᓌᓎᓙᓝᓒᓘᓗᒣᒉᒑᓅᒑᓅᓍᒔᓅᒒᒉᒑᒗᒓᒒᒒ");
                            Match numMatch = Regex.Match(strError, expression);
                            strError = errorMessage + (numMatch.Success ? StringDecoder.Decode("ᒣᒉ") + numMatch.Groups[1].Value : string.Empty);
                        }
                        else
                        {
                            strError = errorMessage;
                        }
                    }

                    break;
                }
                catch (Exception ex)
                {
                    // With Retries = 3, attempts one and two fail and each sleeps 1000 ms, and
                    // attempt three's exception is thrown, so a failing call takes at least two
                    // seconds. With Retries of 1 or less, the first exception is thrown at once.
                    if (++iAttempts < Retries)
                    {
                        Thread.Sleep(TimeBetweenRetries);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // For example, code 6001 produces text that starts with 6001, then a separator, then
            // the message built above.
            if (iReturnCode != 0)
            {
                // Include the error number with error message
                strError = iReturnCode.ToString() + StringDecoder.Decode("ᒉᒣᒉ") + strError;
                throw new SALicClientException(this, SALicErrorCodes.MinLicUtilityErr, strError, "");
            }

            return strResult;
        }

        /// <summary>
        /// Parses only a flat object: it strips the outer braces, splits on commas, and for each
        /// pair keeps the text before and after the first colon. Keys lose surrounding quotes but
        /// keep any whitespace, and values keep their raw text. For example, {"a":1,"b":2} gives a
        /// → 1 and b → 2, while a duplicate key makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> GetValueFromJson(string json) {
            Dictionary<string, string> container = new Dictionary<string, string>();
            foreach (string jsonPair in json.TrimStart('{').TrimEnd('}').Split(','))
            {
                string[] pair = jsonPair.Split(':');
                container.Add(pair[0].Trim('"'), pair[1]);
            }
            return container;
        }

        /// <summary>
        /// Each attempt builds a fresh engine and pings it, and only an engine that answered the
        /// ping is returned; after the last failed attempt the original exception is rethrown
        /// as-is.
        /// </summary>
        private AutoActSvr GetAutoActivationEngine()
        {
            int iAttempts = 0;
            while (true)
            {
                try
                {
                    var oAutoActivationEngine = new AutoActSvr();
                    oAutoActivationEngine.Ping();
                    return oAutoActivationEngine;
                }
                catch
                {
                    if (++iAttempts < Retries)
                    {
                        Thread.Sleep(TimeBetweenRetries);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        #endregion
    }
}
