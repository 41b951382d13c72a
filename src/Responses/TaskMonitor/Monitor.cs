/*
 * Runs asynchronous requests that return Response objects and routes each outcome to callbacks. A
 * monitor is created with Build and configured fluently with start, finish and exception handlers.
 * Each run invokes the start handler, awaits the request, then passes the data to onSuccess or the
 * whole response to onFailure. Any exception goes to the exception handler, and the finish handler
 * fires last. The methods are async void, so callers see results only through these callbacks.
 */
using System;
using System.Threading.Tasks;
using FireForgert.Responses;
using System.Diagnostics;

namespace FireForgert.TaskMonitor
{
public class TaskMonitor{
        /// <summary>
        /// The stopwatch is shared by every call on one monitor instance, and only the first
        /// ExecuteTaskAsync overload uses it.
        /// </summary>
        Stopwatch _watch;

        private TaskMonitor(){
        this._watch = new Stopwatch();
        }
        public static TaskMonitor Build(){
                return new TaskMonitor();
        }
        
        Action _startAction;
        /// <summary>
        /// Each When method replaces any earlier handler and returns this, so calls chain, as in
        /// Build().WhenStarted(a).WhenFinished(b).
        /// </summary>
        public TaskMonitor WhenStarted(Action startAction){
        _startAction = startAction;
        return this;}

        Action _finishAction;
        public TaskMonitor WhenFinished(Action finishAction){
        _finishAction = finishAction;
        return this;
        }

        Action<Exception>_exceptionAction;
        public TaskMonitor WhenException(Action<Exception> exceptionAction){
        _exceptionAction = exceptionAction;
        return this;
        }
            /// <summary>
            /// The method returns to the caller at the first await. Exceptions thrown by request,
            /// onSuccess or onFailure are all caught and handed to the exception handler.
            /// </summary>
            public async void ExecuteTaskAsync<Output>(
            Func<Task<Response<Output>>> request,
           Action<Output> onSuccess,
            Action<Response<Output>>onFailure = null
        )
        {
            try
            {
                 this._watch.Restart();
                this._startAction?.Invoke();
                
                var response = await request.Invoke();
                
                if (response.Success){
                  this._watch.Stop();
                      // Elapsed is recorded only on success, converted to seconds. For example,
                      // 1500 ms becomes 1.5.
                      response.Elapsed = this._watch.Elapsed.TotalSeconds;
                      onSuccess?.Invoke(response.Data);
                }
                else{
                    onFailure?.Invoke(response);
                }
            }
            catch (Exception error){
                this._exceptionAction?.Invoke(error);
            }
            finally{
                // This runs after the exception handler too, so finish fires once per call whether
                // the run succeeded, failed or threw.
                this._finishAction?.Invoke();
            }
        }

        /// <summary>
        /// The task is already created before this runs, so the start handler fires after it has
        /// begun. There is no success or failure dispatch.
        /// </summary>
        public async void RequestServiceAsync(Task task){
            try{
                  this._startAction?.Invoke();
                    
                        await task;
            }
            catch (Exception error){
                this._exceptionAction?.Invoke(error);
            }
            finally{
                this._finishAction?.Invoke();
            }
        }

        /// <summary>
        /// Passes input to request, but records no timing.
        /// </summary>
        public async void ExecuteTaskAsync<Input,Output>(
            Input input,
            Func<Input,Task<Response<Output>>> request,
           Action<Output> onSuccess,
            Action<Response<Output>>onFailure = null
        )
        {
            try
            {
            this._startAction?.Invoke();
           
            var response = await request.Invoke(input);

            if (response.Success)
                onSuccess?.Invoke(response.Data);
            else
                onFailure?.Invoke(response);
           
            }
            catch (Exception error){
             this._exceptionAction?.Invoke(error);
            }
            finally{
                this._finishAction?.Invoke();
            }

        }

        /// <summary>
        /// onSuccess is a task that yields the handler and is awaited only when the response
        /// succeeds. If that task faults, the exception reaches the exception handler.
        /// </summary>
        public async void ExecuteTaskAsync<Input,Output>(
            Input input,
            Func<Input,Task<Response<Output>>> request,
            Task<Action<Output>> onSuccess,
            Action<Response<Output>>onFailure = null
        )
        {
           
            try
            {
             this._startAction?.Invoke();
            
            var response = await request.Invoke(input);
            
            if (response.Success && onSuccess != null)
                (await onSuccess)?.Invoke(response.Data);

            if (!response.Success && onFailure!= null)
                onFailure?.Invoke(response);

            }
            catch (Exception error){
             this._exceptionAction?.Invoke(error);
            }
            finally{
                this._finishAction?.Invoke();
            }

        }
    }
}
