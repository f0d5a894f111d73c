/*
 * Exposes whether the device is connected, plus four ExecuteIfConnected overloads. They take an
 * Action, a Func returning a value, a Func returning a Task, and a Func returning Task of T.
 */
using System;
using System.Threading.Tasks;

namespace ZalbeRio.Abstractions
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }
        void ExecuteIfConnected(Action actionToExecuteIfConnected);
        T ExecuteIfConnected<T>(Func<T> actionToExecuteIfConnected);
        Task ExecuteIfConnected(Func<Task> actionToExecuteIfConnected);
        Task<T> ExecuteIfConnected<T>(Func<Task<T>> actionToExecuteIfConnected);
    }
}
