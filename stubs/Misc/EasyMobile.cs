// Stand-in for the EasyMobile plug-in: src only names the namespace, so it holds a placeholder type.
namespace EasyMobile
{
	public static class EasyMobilePlaceholder { }
}
