// Stand-in for the maker's weldaVo.Utilities.ExceptionType: the one kind that is called.
namespace weldaVo.Utilities
{
	public enum ExceptionType
	{
		WeldavoSoftware
	}
}
