/*
 * Models the outcome of an operation as a success flag plus an optional Error. The generic
 * subclass adds a typed payload and an Elapsed time in seconds. Static factories and shared
 * instances build common successes and failures.
 */
namespace FireForgert.Responses
{
    public class Response
    {
        public static Response FailedWith(string errorMessage){
                return new Response(false, new Error(errorMessage));
        }

        /// <summary>
        /// Copies another response's Error but always marks the new one as failed. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public static Response FailedWith(Response response){
            return new Response(false,response.Error);
        }
        public Response(bool success, Error error = null)
        {
            Success = success;
            Error = error;
        }
        public bool Success { get; private set; }

        public Error Error { get; private set; }

        public static Response Successed = new Response(success: true, error:null);
        public static Response Failed = new Response(success: false, error:new Error(message:"Default error"));
    }

    public class Response<TData>: Response
    {
        public double Elapsed {get;set;}
        public static Response<TData> SuccessedWith(TData data){
            
                return new Response<TData>(data);
        }

        /// <summary>
        /// Data starts as default(TData), which is null for reference types and 0 for numbers.
        /// </summary>
        public Response(bool success, Error error = null):base (success,error){
            Data = default(TData);
        }
        /// <summary>
        /// Chains to the success:true constructor first, then sets the payload.
        /// </summary>
        public Response(TData data): this(success:true)
        {
            Data = data;
        }

        /// <summary>
        /// Calling new Response&lt;TData&gt;() with no arguments matches this constructor, giving a
        /// failure with a null Error.
        /// </summary>
        public Response(Error error = null) : this(success: false, error: error){ }
        
        public TData Data { get; private set; }

        /// <summary>
        /// `new` hides the base statics, so Response&lt;TData&gt;.Successed is typed generically.
        /// Each closed TData gets its own instance.
        /// </summary>
        public static new Response<TData> Successed = new Response<TData>(success: true,error:null);

        public static new Response<TData> Failed = new Response<TData>(success: false,error:new Error(message:"Default error"));
    }

    
}
