/*
 * Integer lifting wavelet transform. The forward pass splits samples into even and odd positions.
 * It predicts each odd sample from its neighbouring evens to get a detail value, then updates each
 * even sample from neighbouring details. The output holds the approximations followed by the
 * details. The inverse pass undoes both steps in reverse order. Each inverse step subtracts the
 * same truncated quantity from the same values, so a round trip gives back the input exactly.
 */
using System;
using System.Linq;

namespace Shared.Core
{
    public class Wavelet
    {

        public static int[] ForwardLiftingWaveletTransform(int[] data)
        {
            // An odd length throws an ArgumentException; an empty array passes and yields an empty
            // result.
            if (data.Length % 2 != 0)
                throw new ArgumentException("Length of input data must be even.");

            int halfLength = data.Length / 2;
            int[] even = new int[halfLength];
            int[] odd = new int[halfLength];

            // 将数据拆分为偶数和奇数部分
            for (int i = 0; i < halfLength; i++)
            {
                even[i] = data[2 * i];
                odd[i] = data[2 * i + 1];
            }

            // 1st step: 计算细节系数
            for (int i = 0; i < halfLength; i++)
            {
                int left = even[i];
                // At the last index the missing right neighbour is replaced by the same even
                // sample.
                int right = (i + 1 < halfLength) ? even[i + 1] : even[i];
                odd[i] = odd[i] - (left + right) / 2;
            }

            // 2nd step: 计算近似系数
            for (int i = 0; i < halfLength; i++)
            {
                // At index 0 the missing left neighbour is replaced by odd[0]; for every index the
                // loop visits, right is odd[i].
                int left = i - 1 >= 0 ? odd[i - 1] : odd[0];
                int right = i < halfLength ? odd[i] : odd[halfLength - 1];
                // Trace for [1,2,3,4]: evens [1,3] and odds [2,4] become details [0,1], and the
                // updates add (0+0+2)/4=0 and (0+1+2)/4=0. The result is [1,3,0,1].
                even[i] = even[i] + (left + right + 2) / 4;
            }

            // 合并并返回变换后的系数
            return even.Concat(odd).ToArray();
        }

        /// <summary>
        /// The update has to be undone first, because it was computed from the final details, which
        /// are still stored unchanged. The prediction can only be undone after the original evens
        /// are restored.
        /// </summary>
        public static int[] InverseLiftingWaveletTransform(int[] transformed)
        {
            if (transformed.Length % 2 != 0)
                throw new ArgumentException("Length of transformed data must be even.");

            int halfLength = transformed.Length / 2;
            // Take and Skip copy into new arrays, so the caller's transformed array is not
            // modified.
            int[] even = transformed.Take(halfLength).ToArray();
            int[] odd = transformed.Skip(halfLength).Take(halfLength).ToArray();

            // 1st step: 恢复近似系数
            for (int i = 0; i < halfLength; i++)
            {
                int left = i - 1 >= 0 ? odd[i - 1] : odd[0];
                int right = i < halfLength ? odd[i] : odd[halfLength - 1];
                even[i] = even[i] - (left + right + 2) / 4;
            }

            // 2nd step: 恢复细节系数
            for (int i = 0; i < halfLength; i++)
            {
                int left = even[i];
                int right = (i + 1 < halfLength) ? even[i + 1] : even[i];
                // Continuing the trace, evens [1,3] give odds 0+(1+3)/2=2 and 1+(3+3)/2=4, and the
                // loop below interleaves them back into [1,2,3,4].
                odd[i] = odd[i] + (left + right) / 2;
            }

            // 合并恢复的数据
            int[] reconstructed = new int[transformed.Length];
            for (int i = 0; i < halfLength; i++)
            {
                reconstructed[2 * i] = even[i];
                reconstructed[2 * i + 1] = odd[i];
            }

            return reconstructed;
        }
    }
}
