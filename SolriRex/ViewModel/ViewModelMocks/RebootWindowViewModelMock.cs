/*
 * RebootWindowViewModel subclass that presets Tmin to 4 and Tmax to 8.
 */
namespace SolriRex.ViewModel.ViewModelMocks
{
	public class RebootWindowViewModelMock : RebootWindowViewModel
	{
		public RebootWindowViewModelMock()
		{
			Tmin.NumericValue = 4;
			Tmax.NumericValue = 8;
		}
	}
}
