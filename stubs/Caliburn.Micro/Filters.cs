// Stand-in for the Caliburn.Micro filters recipe: SetBusy and Async on view-model actions.
using System;
using System.Reflection;
using System.Threading;

namespace Caliburn.Micro.Recipes.Filters.Framework
{
    public interface ICanBeBusy
    {
        bool IsBusy { get; set; }
    }

    /// <summary>Sets ICanBeBusy.IsBusy while the action runs.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SetBusyAttribute : Attribute
    {
    }

    /// <summary>Runs the action on a worker thread.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AsyncAttribute : Attribute
    {
    }

    public static class FilterManager
    {
        /// <summary>Runs a public method of the target through the filters that it carries.</summary>
        public static void ExecuteAction(object target, string methodName, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(methodName);
            ICanBeBusy busy = method.IsDefined(typeof(SetBusyAttribute), true) ? target as ICanBeBusy : null;
            Action action = () =>
            {
                if (busy != null) busy.IsBusy = true;
                try
                {
                    method.Invoke(target, args);
                }
                finally
                {
                    if (busy != null) busy.IsBusy = false;
                }
            };

            if (method.IsDefined(typeof(AsyncAttribute), true)) ThreadPool.QueueUserWorkItem(state => action());
            else action();
        }
    }
}
