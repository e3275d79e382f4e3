/*
 * Exposes a settable renderer object of any type on Spine objects.
 */
namespace Spine {
	public interface IHasRendererObject {
		object RendererObject { get; set; }
	}
}
