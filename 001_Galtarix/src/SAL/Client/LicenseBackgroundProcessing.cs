/*
 * Declares an empty public class with only a parameterless constructor, holding no state or
 * behavior.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;

using Galtarix.SAL.Common;
using Galtarix.SAL.Client.Constants;

using Microsoft.Win32;

namespace Galtarix.SAL.Client
{
    public class LicenseBackgroundProcessing
    {
        public LicenseBackgroundProcessing() { }
    }
}
