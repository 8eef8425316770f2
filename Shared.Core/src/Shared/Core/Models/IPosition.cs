/*
 * Lets a layout be saved as an array of doubles and later restored from it.
 */
namespace Shared.Core.Models
{
    /// <summary>
    /// 分割位置などのレイアウトを保存・復元できるコントロール
    /// </summary>
    public interface IPosition
    {
        double[] ExportPosition();
        void ImportPosition(double[] positions);
    }
}
