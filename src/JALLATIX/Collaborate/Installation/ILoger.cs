using System;

namespace JALLATIX.Collaborate.Installation
{
    public interface ILoger
    {
        void Log(string txt);

        void Warnning(string warnning, string detail = null);

        void Error(string error, string detail = null);

        void Error(Exception ex);
    }
}
