/*
 * Empty base for typed payloads that responses and events deserialize into ModelData.
 */
namespace TaltaTix.Backend
{
	public abstract class ResponseData
	{
		protected ResponseData() { }
	}
}
