/*
 * Extends ResourceManager so that every string fetched with a culture has its placeholders for
 * product, company, document system and capture replaced by names picked from the configured
 * product name.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Resources;
using GatewayCommon.Configuration;
using GatewayCommon.Helper;

namespace GatewayCommon.Resources
{
	public class GatewayResourceManager : ResourceManager
	{
		public GatewayResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public override string GetString(string name, CultureInfo resourceCulture)
		{
            // The product name is read from configuration on every lookup, outside Customisation's
            // try block, so a failure there reaches the caller.
            return Customisation(base.GetString(name, resourceCulture), GatewayConfig.GatewayConfigInstance.ProductName);
		}

        /// <summary>
        /// say the name of product, the dms name, the company, the capture name
        /// </summary>
        private string Customisation(string message, string productName)
        {
            try
            {
                // A missing resource comes back as an empty string, never null.
                if (string.IsNullOrEmpty(message))
                {
                    return string.Empty;
                }

                // Only strings holding at least one of the four tokens are rewritten. All others
                // are returned unchanged.
                if (message.Contains("%PRODUCT NAME%") || message.Contains("%COMPANY NAME%") || message.Contains("%DMS NAME%") || message.Contains("%CAPTURE NAME%"))
                {
                    // The product name must match one of the cases exactly. Each known name fills
                    // all four tokens, so "%PRODUCT NAME% is running" becomes the configured name
                    // followed by " is running".
                    switch (productName)
                    {
                        case "SyviRio™ Gateway":
                            message = message.Replace("%PRODUCT NAME%", productName);
                            message = message.Replace("%DMS NAME%", "SyviRio™ Portal");
                            message = message.Replace("%COMPANY NAME%", "SyviRio™");
                            message = message.Replace("%CAPTURE NAME%", "SyviRio™ Scan Capture");
                            break;
                        case "TORNENO Gateway":
                            message = message.Replace("%PRODUCT NAME%", productName);
                            message = message.Replace("%DMS NAME%", "TORNENO Doc");
                            message = message.Replace("%COMPANY NAME%", "Syvoza Jalnevo");
                            message = message.Replace("%CAPTURE NAME%", "TORNENO Scan Capture");
                            break;
                        case "Torvinia Gateway":
                            message = message.Replace("%PRODUCT NAME%", productName);
                            message = message.Replace("%DMS NAME%", "Torvinia Portal");
                            message = message.Replace("%COMPANY NAME%", "Torvinia Software");
                            message = message.Replace("%CAPTURE NAME%", "Torvinia Scan Capture");
                            break;
                        // An unrecognised product name leaves the placeholders visible in the
                        // text.
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // On error the message is returned as it stood.
                LogManager.Error("", typeof(GatewayResourceManager), e);
            }
            return message;
        }

    }
}
