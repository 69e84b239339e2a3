/*
 * Wraps a deserialized API value with the query that produced it; IsSuccess is true only when a
 * query exists and reports a success status.
 */
namespace Telnezo.Api {
    public class ApiResponseWrapper<T> {
        public ApiResponseWrapper(T value, TelnezoQuery query) {
            Query = query;
            Value = value;
        }

        public T Value { get;  set; }

        public string StringContent { get; set; }

        public TelnezoQuery Query { get; set; }

        public bool IsSuccess {
            get { return Query != null && Query.IsSuccessStatusCode; }
        }
    }
}
