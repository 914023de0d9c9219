/*
 * Describes the proxy used for outbound portal and capture calls: its type, address, optional port
 * and optional credentials. The parameterless constructor gives a no-proxy default with empty
 * strings and a null port, and XML deserialization starts from that default. GatewayConfig
 * encrypts and decrypts Password in place when saving and loading.
 */
using GatewayCommon.Utility;
using System;

namespace GatewayCommon.Configuration
{
    public class ProxyConfig
    {
        public int Type { get; set; }

        public string Address { get; set; }

        public int? Port { get; set; }

        public bool Authentification { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public ProxyConfig()
        {
            Type = (int)GatewayEnum.ProxyType.None;
            Address = string.Empty;
            Authentification = false;
            Login = string.Empty;
            Password = string.Empty;
        }

        public ProxyConfig(int type, string address, int port, bool authentification, string login, string password)
        {
            Type = type;
            Address = address;
            Port = port;
            Authentification = authentification;
            Login = login;
            Password = password;
        }

        /// <summary>
        /// The argument must be non-null. All six fields are compared, with Password compared in
        /// whatever form it currently holds, so an encrypted copy and a decrypted copy differ. This
        /// does not override object.Equals, so == and collections still use reference equality.
        /// </summary>
        public bool Equals(ProxyConfig proxyConfig)
        {
            if(this.Type == proxyConfig.Type &&
                this.Address == proxyConfig.Address &&
                this.Port == proxyConfig.Port &&
                this.Authentification == proxyConfig.Authentification &&
                this.Login == proxyConfig.Login &&
                this.Password == proxyConfig.Password)
            {
                return true;
            }

            return false;
        }
    }
}
