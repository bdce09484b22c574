// Stand-in for eXpand's pessimistic locking (Xpand.Persistent.Base.General.Controllers): marks a
// class whose objects one user at a time may edit.
using System;

namespace Xpand.Persistent.Base.General.Controllers
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class PessimisticLockingAttribute : Attribute { }
}
