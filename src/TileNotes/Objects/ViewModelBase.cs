using System;
using System.ComponentModel;

namespace MelveNia.TileNotes
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		bool _hasChanges;

		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(String propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (null != handler)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Whether the context can be saved
		/// </summary>
		public virtual bool CanSave
		{
			get { return this.HasChanges; }
		}

		/// <summary>
		/// Whether or not the underlying data has been updated by the user.
		/// </summary>
		public virtual bool HasChanges
		{
			get { return _hasChanges; }
			set
			{
				// Events fire only on a real change. CanSave is raised too because its base value
				// derives from HasChanges. An override that depends on other state must raise
				// CanSave itself.
				if (_hasChanges != value)
				{
					_hasChanges = value;
					NotifyPropertyChanged("HasChanges");
					NotifyPropertyChanged("CanSave");
				}
			}
		}
	}
}
