/*
 * Defines the exception types for the gateway's object-manager errors. A base class is extended by
 * a connection failure and by an object-not-found error that also carries the object name and key
 * value.
 */
using GatewayCommon.Resources;
using System;

namespace GatewayCommon.Helper
{
    /// <summary>
    /// Base for the gateway's object-manager errors. The message and the inner exception reach the
    /// base Exception.
    /// </summary>
    public class OBSageOMException : Exception
    {
        /// <summary>
        /// Holds the same inner exception that is passed to the base constructor, which the base
        /// InnerException property also returns.
        /// </summary>
        private Exception _innerException;

        public OBSageOMException(string message, Exception innerException) : base(message, innerException)
        {
            _innerException = innerException;
        }
    }

    public class OBSageConnectionException : OBSageOMException
    {
        public OBSageConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class OBSageObjectNotFoundException : OBSageOMException
    {
        /// <summary>
        /// These start as empty strings; the constructor then stores whatever it is given, null
        /// included.
        /// </summary>
        private string _objectName = "";
        private string _keyValue = "";
        public OBSageObjectNotFoundException(string message, string pObjectName, string pValue, Exception innerException) : base(message, innerException)
        {
            _objectName = pObjectName;
            _keyValue = pValue;
        }

        public string keyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; }
        }

        public string objectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }
    }

}
