
namespace IxbeLix.Repository.Infos
{
  /// <summary>
  /// Sink that receives generated text one line at a time.
  /// </summary>
  interface TextTransformation
  {
    // ReSharper disable once UnusedParameter.Global
    void WriteLine(string line);
  }
}
