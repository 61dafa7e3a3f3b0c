// Stands in for AsRogAuraServiceLib, the COM interop assembly of the vendor's Aura lighting service (coclass CLSID 95775DC4-77AA-4E94-8CF6-68267EEF1856).
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace AsRogAuraServiceLib
{
    public interface IServiceMediator
    {
        void Acquire_ledmatrixControl(int control, string apName);
        void SetLedMatrix(ref System.Array psa, string apName);
    }

    [CoClass(typeof(ServiceMediatorClass))]
    public interface ServiceMediator : IServiceMediator
    {
    }

    [ComImport, Guid("95775DC4-77AA-4E94-8CF6-68267EEF1856"), ClassInterface(ClassInterfaceType.None)]
    public class ServiceMediatorClass : ServiceMediator
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Acquire_ledmatrixControl(int control, string apName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetLedMatrix(ref System.Array psa, string apName);
    }
}
