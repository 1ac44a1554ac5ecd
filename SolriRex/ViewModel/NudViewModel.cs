/*
 * Bindable generic numeric value with minimum and maximum limits, where each setter raises a
 * change notification. Validation through IDataErrorInfo is delegated to a function supplied by
 * the caller.
 */
using System;
using System.ComponentModel;

namespace SolriRex.ViewModel
{
	public class NudViewModel<T> : ViewModelExtendedBase, IDataErrorInfo
	{
		public T NumericValue
		{
			get { return numericValue; }
			set
			{
				numericValue = value;
				RaisePropertyChanged("NumericValue");
			}
		}

		public T MinLimit
		{
			get { return minLimit; }
			set
			{
				minLimit = value;
				RaisePropertyChanged("MinLimit");
			}
		}

		public T MaxLimit
		{
			get { return maxLimit; }
			set
			{
				maxLimit = value;
				RaisePropertyChanged("MaxLimit");
			}
		}

		public Func<string> NumericValueError { get; set; }

		public string Error { get { return null; } }

		private T numericValue;
		private T minLimit;
		private T maxLimit;

		public string this[string columnName]
		{
			get
			{
				// Only NumericValue is validated, by calling NumericValueError on each query. A
				// missing delegate or any other column returns null, meaning no error, and
				// MinLimit and MaxLimit are not checked here.
				string error = null;
				switch (columnName)
				{
					case "NumericValue":
						if (NumericValueError != null)
						{
							error = NumericValueError();
						}
						break;
				}
				return error;
			}
		}
	}
}
