/*
 * Thin Newtonsoft wrapper. Output is always indented, and any parse exception becomes default(T)
 * after the error and the raw input are printed; OnPostAsync treats the resulting null as a bad
 * request.
 */
using Newtonsoft.Json;
using System;

namespace LanlaZa
{
    internal class JsonUtil
    {
        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        public static T JsonToObject<T>(string jsonData)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(jsonData);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(jsonData);
                return default(T);
            }
        }
    }
}
