/*
 * Wraps one WebSocket message as text or binary; the private constructor means instances come only
 * from TextMessage or BinaryMessage, each leaving the other payload null.
 */
using System.Net.WebSockets;

namespace GatewayCommon.Models {
    public class ResponseMessage {
        private ResponseMessage(byte[] binary, string text, WebSocketMessageType messageType) {
            this.Binary = binary;
            this.Text = text;
            this.MessageType = messageType;
        }

        public string Text { get; }

        public byte[] Binary { get; }

        public WebSocketMessageType MessageType { get; }

        /// <summary>
        /// Text messages print their text, which may be null; others print the byte count, so a
        /// 3-byte array gives "Type binary, length: 3".
        /// </summary>
        public override string ToString() {
            if (this.MessageType == WebSocketMessageType.Text) {
                return this.Text;
            }

            return $"Type binary, length: {this.Binary?.Length}";
        }

        public static ResponseMessage TextMessage(string data) {
            return new ResponseMessage(null, data, WebSocketMessageType.Text);
        }

        public static ResponseMessage BinaryMessage(byte[] data) {
            return new ResponseMessage(data, null, WebSocketMessageType.Binary);
        }
    }
}
