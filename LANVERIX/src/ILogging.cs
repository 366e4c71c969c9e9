/*
 * Disposable logging contract with separate methods for info and error messages.
 */
using System;

namespace LANVERIX
{
    public interface ILogging : IDisposable
    {
        void Info(string msg);
        void Error(string msg);
    }
}
