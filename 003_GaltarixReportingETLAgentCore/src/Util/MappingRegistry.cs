/*
 * Empty internal class; its private constructor means no instance can be created.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Util
{
  internal class MappingRegistry
  {
    /// <summary>
    /// ctor
    /// </summary>
    private MappingRegistry()
    {
    }
  }
}
