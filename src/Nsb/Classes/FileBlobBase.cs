/*
 * Fetches a stored string as one Await step. A GET goes to /blob/{partitionKey}/{rowKey}; on
 * success the data goes into aw.Result and Done runs the next step, while on error Fail ends the
 * chain.
 */
using System;
using Awaiter;
using jQueryApi;

namespace Nsb.Classes
{
    public class FileBlobBase
    {
        public const string BlobPath = "/blob/";

        //  Await step: the string stored under partitionKey and rowKey becomes aw.Result
        public static void RetrieveBlobStringAw(Await aw, string partitionKey, string rowKey) {
            jQueryAjaxOptions options = new jQueryAjaxOptions();
            options.Url = BlobPath + partitionKey + "/" + rowKey;
            options.Success = delegate(object data, string textStatus, object request) {
                aw.Result = data;
                aw.Done();
            };
            options.Error = delegate(object request, string textStatus, Exception error) {
                aw.Fail(error);
            };
            jQuery.Ajax(options);
        }
    }
}
