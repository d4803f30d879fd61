/*
 * Wraps an EnvironmentChecker for binding through Checker, which only the constructor sets. This
 * class itself never calls OnPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EasiCamera.Annotations;

namespace EasiCamera.Business
{
    /// <summary>
    /// view model
    /// </summary>
	public class EnviromentCheckViewModel : INotifyPropertyChanged
	{
		public EnvironmentChecker Checker { get; private set; }

		public EnviromentCheckViewModel(EnvironmentChecker checker)
		{
			Checker = checker;
		}

        public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
		    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
