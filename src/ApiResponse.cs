/*
 * Response envelope sent back as JSON for every HTTP reply. Newtonsoft writes its public fields as
 * the keys state, result, msg and useTime.
 */
using System.Collections.Generic;

namespace LanlaZa
{
    public class ApiResponse
    {
        public int state;

        public List<OcrResult> result;

        public string msg;

        public double useTime;

        public ApiResponse()
        {
        }

        public ApiResponse(int state, List<OcrResult> result, string msg, double useTime)
        {
            this.state = state;
            this.result = result;
            this.msg = msg;
            this.useTime = useTime;
        }

        /// <summary>
        /// Defaults to state 200 and "Success". The failure builder below defaults to state -1 and
        /// "Fail", and callers in this program pass -1 or 404.
        /// </summary>
        public static ApiResponse BuildSuccessResponse(int state = 200, List<OcrResult> results = null, string msg = "Success", double useTime = 0.0)
        {
            return new ApiResponse(state, results, msg, useTime);
        }

        public static ApiResponse BuildFaildResponse(int state = -1, List<OcrResult> results = null, string msg = "Fail", double useTime = 0.0)
        {
            return new ApiResponse(state, results, msg, useTime);
        }
    }
}
