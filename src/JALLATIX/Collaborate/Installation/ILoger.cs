/*
 * Logging contract with plain, warning and error messages, optional details, and an exception
 * overload.
 */
using System;

namespace JALLATIX.Collaborate.Installation
{
    public interface ILoger
    {
        void Log(string txt);

        void Warning(string warning, string detail = null);

        void Error(string error, string detail = null);

        void Error(Exception ex);
    }
}
