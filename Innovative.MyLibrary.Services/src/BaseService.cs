/*
 * Shared connectivity and error handling for services. A service checks IsConnected before a call
 * and returns NoInternetMessage when offline. When an exception occurs, it calls
 * HandleErrorAndReturnStatus, which logs the exception with the calling member's name and then
 * asks GetErrorModel for a result. GetErrorModel builds a new T with HasError set and localized
 * text from MessageRetriever, choosing the message by exception type; subclasses may override it,
 * as AuthService does.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Services
{
    public abstract class BaseService
    {
        private readonly ILoggerDispatch _loggerDispatch;
        /// <summary>
        /// Protected so that subclasses can look up localized messages of their own.
        /// </summary>
        protected readonly IMessageRetriever MessageRetriever;
        private readonly IConnectivity _connectivity;

        protected BaseService(ILoggerDispatch loggerDispatch, IMessageRetriever messageRetriever, IConnectivity connectivity)
        {
            _loggerDispatch = loggerDispatch;
            MessageRetriever = messageRetriever;
            _connectivity = connectivity;
        }

        protected virtual bool IsConnected()
        {
            return _connectivity.IsConnected();
        }

        /// <summary>
        /// T is created with Activator.CreateInstance, which needs a public parameterless
        /// constructor even though the constraint only requires ICanHaveError. The type tests run
        /// in order, so the first matching type decides.
        /// </summary>
        protected virtual T GetErrorModel<T>(Exception ex) where T: ICanHaveError
        {
            if (ex is ApiArrayException arrayException)
            {
                var model = Activator.CreateInstance<T>();
                model.HasError = true;
                // Adds one entry per inner error and keeps its Code, so an ApiArrayException with
                // two inner errors yields two entries.
                foreach (var apiException in arrayException.Exceptions)
                {
                    var localizedErrorMessage = MessageRetriever.GetMessage(apiException.Code, apiException.Message);
                    
                    model.ErrorList.Add(new ServiceErrorModel
                    {
                        Code = apiException.Code,
                        Message = localizedErrorMessage.ErrorDescription,
                        Title = localizedErrorMessage.ErrorTitle,
                        IsAlert = localizedErrorMessage.IsAlert
                    });
                }

                return model;
            }
            if (ex is ApiSingleException apiSingleException)
            {
                var model = Activator.CreateInstance<T>();
                model.HasError = true;
                // The code and server message go to the retriever, but unlike the array case the
                // Code is not copied into the entry.
                var localizedErrorMessage = MessageRetriever.GetMessage(apiSingleException.DataModel.Code, apiSingleException.DataModel.Message);
                 
                model.ErrorList.Add(new ServiceErrorModel
                {
                    Message = localizedErrorMessage.ErrorDescription,
                    Title = localizedErrorMessage.ErrorTitle,
                    IsAlert = localizedErrorMessage.IsAlert
                });

                return model;
            }
            if (ex is GatewayTimeoutException)
            {
                var model = Activator.CreateInstance<T>();
                model.HasError = true;
                // AuthService's override handles this exception type first, so for AuthService
                // this branch is not reached.
                var localizedErrorMessage = MessageRetriever.GetMessage("gateway_timeout_exception", null);

                model.ErrorList.Add(new ServiceErrorModel
                {
                    Message = localizedErrorMessage.ErrorDescription,
                    Title = localizedErrorMessage.ErrorTitle,
                    IsAlert = localizedErrorMessage.IsAlert
                });

                return model;
            }
            else
            {
                var model = Activator.CreateInstance<T>();
                // Passes an empty code with the exception text as fallback; this branch assigns a
                // new ErrorList instead of adding to the one T was built with.
                var localizedErrorMessage = MessageRetriever.GetMessage(string.Empty, ex.Message);
                model.HasError = true;
                model.ErrorList = new List<ServiceErrorModel>
                {
                    new ServiceErrorModel
                    {
                        Message = localizedErrorMessage.ErrorDescription,
                        Title = localizedErrorMessage.ErrorTitle,
                        IsAlert = localizedErrorMessage.IsAlert
                    }
                };
                return model;
            }
        }

        /// <summary>
        /// CallerMemberName fills methodName with the calling member's name, which is added to
        /// extraData before logging. The overload is picked by the argument's static type, so a
        /// catch variable typed Exception always lands here.
        /// </summary>
        protected virtual T HandleErrorAndReturnStatus<T>(Exception ex, Dictionary<string, string> extraData = null, [CallerMemberName] string methodName = "") where T : ICanHaveError
        {
            extraData = _loggerDispatch.SetCallerMethodNameToExtraData(extraData, methodName);
            _loggerDispatch.SendException(ex, extraData);
            return GetErrorModel<T>(ex);
        }

        protected virtual T HandleErrorAndReturnStatus<T>(ApiArrayException ex, Dictionary<string, string> extraData = null, [CallerMemberName] string methodName = "") where T : ICanHaveError
        {
            extraData = _loggerDispatch.SetCallerMethodNameToExtraData(extraData, methodName);
            foreach (var apiException in ex.Exceptions)
            {
                // Each inner error is logged as its own ApiSingleException with the same
                // extraData.
                _loggerDispatch.SendException(new ApiSingleException(apiException.Code, apiException.Message), extraData);
            }
            
            return GetErrorModel<T>(ex);
        }

        protected virtual T HandleErrorAndReturnStatus<T>(ApiSingleException ex, Dictionary<string, string> extraData = null, [CallerMemberName] string methodName = "") where T : ICanHaveError
        {
            extraData = _loggerDispatch.SetCallerMethodNameToExtraData(extraData, methodName);
            _loggerDispatch.SendException(ex, extraData);
            return GetErrorModel<T>(ex);
        }

        /// <summary>
        /// Unlike the other overloads, this one is not virtual.
        /// </summary>
        protected T HandleErrorAndReturnStatus<T>(GatewayTimeoutException ex, Dictionary<string, string> extraData = null, [CallerMemberName] string methodName = "") where T : ICanHaveError
        {
            extraData = _loggerDispatch.SetCallerMethodNameToExtraData(extraData, methodName);
            _loggerDispatch.SendException(ex, extraData);
            return GetErrorModel<T>(ex);
        }

        /// <summary>
        /// Uses key "no_internet" and fills only Message; Title and IsAlert are not set.
        /// </summary>
        protected virtual T NoInternetMessage<T>() where T : ICanHaveError
        {
            var model = Activator.CreateInstance<T>();
            model.HasError = true;
            var localizedErrorMessage = MessageRetriever.GetMessage("no_internet", null);
            model.ErrorList.Add(new ServiceErrorModel {Message = localizedErrorMessage.ErrorDescription});
            return model;
        }
    }
}
