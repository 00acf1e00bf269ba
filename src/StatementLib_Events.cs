using System;
using System.Runtime.InteropServices;

namespace YGStatementLib
{
    /// <summary>
    /// StatementLib 的 COM 事件源。没有事件被触发，所以没有成员。
    /// </summary>
    [Guid("463B93DD-7433-429F-B0E7-A56E50C970F3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StatementLib_Events
    {
    }
}
