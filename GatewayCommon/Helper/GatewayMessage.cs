/*
 * Holds one timestamped message with its text, colour and optional address, and builds a one-line
 * display string from them. Address and the display string are left out of JSON, while Message,
 * DateMessage and Color are written. Equality and hashing use only Message and Color, so messages
 * with different times or addresses compare equal.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace GatewayCommon.Helper
{
    public class GatewayMessage : ICloneable, IDisposable, INotifyPropertyChanged
    {
        public string Message { get; set; }

        public DateTime DateMessage { get; set; }

        [JsonIgnore]
        public string MessageToDisplay
        {
            get
            {
                // The bracketed address part appears only for a non-null, non-empty Address;
                // otherwise the line is the date and the message, separated by two spaces.
                if (!string.IsNullOrEmpty(Address))
                {
                    return $"{DateMessage.ToString(GatewayConst.DateFormat)}  [{Address}]  {Message}";
                }
                return $"{DateMessage.ToString(GatewayConst.DateFormat)}  {Message}";
            }
        }

        [JsonIgnore]
        public string Address { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// DateMessage stays at DateTime.MinValue here, unlike the other constructors, which stamp
        /// the current local time.
        /// </summary>
        public GatewayMessage()
        {
            Message = string.Empty;
            Color = GatewayConst.DefaultColor;
        }
        public GatewayMessage(string message, string color)
        {
            DateMessage = DateTime.Now;
            Message = message;
            Color = color;
        }
        public GatewayMessage(string message)
        {
            DateMessage = DateTime.Now;
            Message = message;
            Color = GatewayConst.DefaultColor;
        }

        public object Clone() => this.MemberwiseClone();

        public void Dispose()
        {
            Message = null;
            Color = null;
        }


        public override bool Equals(object obj)
        {
            GatewayMessage message = obj as GatewayMessage;
            if (message == null)
            {
                return false;
            }

            return string.Equals(Message, message.Message) && string.Equals(Color, message.Color);
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal messages always share a hash code.
        /// </summary>
        public override int GetHashCode() => (Message, Color).GetHashCode();

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
