/*
 * Sizes and toggles one player's side borders and edge glows from how many players share the area
 * and whether they fill it.
 */
using org.ElvoMex.Core.Utils;
using System;
using UnityEngine;

namespace SolreTec.SingleGameCommon.Players
{
    [Serializable]
    public class PlayerBorders
    {
        [SerializeField]
        private GameObject _glowLeft;
        [SerializeField]
        private GameObject _glowRight;
        [SerializeField]
        private RectTransform _borderLeft;
        [SerializeField]
        private RectTransform _borderRight;
        [SerializeField]
        private float _borderNormalSize = 12.2f;

        public void SetBorderSettings(int playersAll, int indexThis, float areaWidth, float playerWidth)
        {
            bool isFirst = indexThis == 0;
            bool isLast = indexThis == playersAll - 1;
            float playersWidth = playersAll * playerWidth;
            // The players fill the area when their total width reaches or exceeds it, within 0.01.
            // Example: 5 players of 200 in an area of 1000 fill it.
            bool player5AndMore = playersWidth > areaWidth ||
                                  StaticUtils.FEquals(playersWidth, areaWidth, 0.01f);
            // Borders keep the full size up to 5 players and thin beyond that. Example: 8 players
            // give 12.2 × 5/8 = 7.625.
            float borderSize = _borderNormalSize * (5.0f / Mathf.Max(5.0f, playersAll));

            _glowLeft.SetActive(isFirst && !player5AndMore);
            _glowRight.SetActive(isLast && !player5AndMore);
            // When the players fill the area, the outer border on each end is hidden, and so are
            // the glows. Otherwise both borders show.
            _borderLeft.gameObject.SetActive(!player5AndMore || !isFirst);
            _borderRight.gameObject.SetActive(!player5AndMore || !isLast);
            _borderLeft.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, borderSize);
            _borderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, borderSize);
        }
    }
}
