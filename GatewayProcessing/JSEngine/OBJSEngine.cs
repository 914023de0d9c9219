using GatewayCommon;
using GatewayCommon.Helper;
using GatewayCommon.Models;
using GatewayCommon.Models.Jscript;
using GatewayCommon.Utility;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace GatewayProcessing.JSEngine
{
    /// <summary>
    /// Runs the script of a JScript or JScriptV2 request on the calling thread.
    /// </summary>
    public static class OBJSEngine
    {
        /// <summary>
        /// Messages of JSE_File.addLogMessage, by managed id of the thread running the script.
        /// </summary>
        public static ConcurrentDictionary<int, List<string>> logs = new ConcurrentDictionary<int, List<string>>();

        /// <summary>
        /// Classes that scripts reach by name: the result classes and the JSE_ classes.
        /// </summary>
        private static readonly Type[] scriptTypes = {
            typeof(JSE_Result), typeof(JSE_Datatable), typeof(JSE_DatatableHeader), typeof(JSE_Consistency_Result), typeof(JSEP_WidgetText),
            typeof(JSEP_WidgetTable), typeof(JSEP_WidgetBarChart), typeof(JSEP_WidgetPieChart), typeof(JSEP_WidgetLineChart),
            typeof(JSE_File), typeof(JSE_Database), typeof(JSE_WebService), typeof(GatewayEnum.DBConnectionType) };

        private static readonly JsonSerializerSettings arraySettings = new JsonSerializerSettings { Converters = { new ArrayConverter() } };

        /// <summary>
        /// Runs a JScript request: a result object built by the script is kept, a value becomes a JSE_Result.
        /// </summary>
        public static JscriptResponseBody ExecuteScript(JscriptBody body, string requestId, string logServerPart)
        {
            var response = new JscriptResponseBody();
            response.Error = Execute(body.Script, body.TimeOut, null, requestId, logServerPart, out response.Result);
            return response;
        }

        /// <summary>
        /// Runs a JScriptV2 request: body.Type names the result class the returned object is read into.
        /// </summary>
        public static JScriptV2ResponseBody ExecuteScriptV2(JScriptV2Body body, string requestId, string logServerPart)
        {
            var response = new JScriptV2ResponseBody();
            response.Error = Execute(body.Script, body.TimeOut, body.Type, requestId, logServerPart, out response.Result);
            return response;
        }

        /// <summary>
        /// Runs the script with its own log list; returns the error message, or null.
        /// </summary>
        private static string Execute(string script, long timeOut, string type, string requestId, string logServerPart, out AJSE_Result result)
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;
            List<string> messages;
            string error = null;
            logs[threadId] = new List<string>();
            try
            {
                LogManager.Debug(logServerPart + string.Format("[{0}] - Execute script", requestId), typeof(OBJSEngine));
                // The recursion limit keeps a runaway script from overflowing the thread's stack.
                var engine = new Engine(o => o.TimeoutInterval(TimeSpan.FromMilliseconds(timeOut > 0 ? timeOut : GatewayConst.DefaultScriptTimeout))
                    .LimitRecursion(256).CatchClrExceptions()
                    .SetTypeResolver(new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase }));
                foreach (var scriptType in scriptTypes)
                {
                    engine.SetValue(scriptType.Name, TypeReference.CreateTypeReference(engine, scriptType));
                }
                result = toResult(engine.Evaluate(script), type);
            }
            catch (Exception ex)
            {
                LogManager.Error(logServerPart + string.Format("[{0}] - Script error", requestId), typeof(OBJSEngine), ex);
                result = new AJSE_Result(ex);
                error = ex.Message;
            }
            finally
            {
                logs.TryRemove(threadId, out messages);
            }
            result.logs = messages;
            return error;
        }

        private static AJSE_Result toResult(JsValue value, string type)
        {
            var clrValue = value.ToObject();
            if (clrValue is AJSE_Result built)
            {
                built.isBuildFromScript = true;
                return built;
            }
            if (!string.IsNullOrEmpty(type))
            {
                var resultType = typeof(AJSE_Result).Assembly.GetType(typeof(AJSE_Result).Namespace + "." + type, true);
                return (AJSE_Result)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(clrValue), resultType, arraySettings);
            }
            if (clrValue is Array values)
            {
                return new JSE_Result { Values = values };
            }
            return new JSE_Result(clrValue == null ? null : value.IsObject() ? JsonConvert.SerializeObject(clrValue) : TypeConverter.ToString(value));
        }

        /// <summary>
        /// Reads a JSON array into a System.Array member, which Newtonsoft cannot create by itself.
        /// </summary>
        private class ArrayConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(Array);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => serializer.Deserialize<object[]>(reader);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
