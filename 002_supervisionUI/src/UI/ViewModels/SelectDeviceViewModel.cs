/*
 * Exposes the connected devices to the view for binding. The list is read once, when the view
 * model is constructed.
 */
using supervisionUI.IMobileDevice;
using supervisionUI.IMobileDevice.Models;
using supervisionUI.Mvvm;
using System.Collections.ObjectModel;

namespace supervisionUI.UI.ViewModels
{
    class SelectDeviceViewModel : BindableBase
    {
        private ReadOnlyObservableCollection<IDevice> _devices;

        public ReadOnlyObservableCollection<IDevice> Devices
        {
            get
            {
                return _devices;
            }
            set
            {
                SetProperty(ref _devices, value);
            }
        }

        public SelectDeviceViewModel()
        {
            // The device list is copied into a new collection, so later changes to it show only if
            // Devices is replaced; the setter raises the change notice.
            Devices = new ReadOnlyObservableCollection<IDevice>(new ObservableCollection<IDevice>(IMobileDevice.IMobileDevice.Instance.GetDeviceList()));
        }
    }
}
