/*
 * Toggles the main page and runs a paired panel animation: the left panel slides on x while the
 * right panel's width changes, both over 0.5 s using the same `AnimationCurve`. `Start` records
 * the left panel's x and the right panel's width as the "open" targets; the closed targets are x 0
 * and width 0. Each click flips `leftIsOpen` and starts one coroutine per panel, so `Start` must
 * have run before the first click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tea
{
    /// <summary>
    /// TTS界面UI控制类
    /// 管理界面页面切换和动画效果
    /// </summary>
    public class Tea_TTS_UIControl : MonoBehaviour
    {
        /// <summary>
        /// 主页面对象,控制整个界面的显示/隐藏
        /// </summary>
        public GameObject mainPage;

        /// <summary>
        /// 左侧页面的RectTransform组件
        /// </summary>
        public RectTransform leftPage;

        /// <summary>
        /// 左侧页面开关按钮
        /// </summary>
        public Button leftOpenBtn;

        /// <summary>
        /// 右侧页面的RectTransform组件 
        /// </summary>
        public RectTransform rightPage;

        /// <summary>
        /// 左侧页面展开/收起的动画曲线
        /// </summary>
        public AnimationCurve leftOpenAnimationCurve;

        /// <summary>
        /// 左侧页面展开/收起按钮的文本组件,可用于显示不同状态的图标或文字
        /// </summary>
        private Text leftOpenBtnText;

        /// <summary>
        /// 左侧页面展开/收起状态标识
        /// </summary>
        private bool leftIsOpen = true;

        /// <summary>
        /// 记录左侧页面初始X轴位置，用于关闭时恢复
        /// </summary>
        private float initialLeftPageX;

        /// <summary>
        /// 记录右侧页面初始宽度，用于关闭时恢复
        /// </summary>
        private float initialRightPageWidth;

        /// <summary>
        /// 切换主页面的显示/隐藏状态
        /// </summary>
        public void Button_SwitchMainPage()
        {
            // With no main page assigned, the click does nothing.
            if (mainPage != null)
            {
                mainPage.SetActive(!mainPage.activeSelf);
            }
        }

        /// <summary>
        /// The initial values recorded here become the "open" targets for every later animation.
        /// </summary>
        private void Start()
        {
            // 初始化时记录左侧页面和右侧页面的初始值
            initialLeftPageX = leftPage.anchoredPosition.x;
            initialRightPageWidth = rightPage.sizeDelta.x;
            if (leftOpenBtn != null)
            {
                // `true` lets it find a Text on an inactive child.
                leftOpenBtnText = leftOpenBtn.GetComponentInChildren<Text>(true);
            }
        }

        /// <summary>
        /// 左侧页面开关按钮点击事件
        /// </summary>
        public void Button_SwitchLeftPage()
        {
            if (leftPage != null)
            {
                // `leftIsOpen` starts as true, so the first click closes both panels.
                leftIsOpen = !leftIsOpen;
                StartCoroutine(AnimatePage(leftIsOpen, 0.5f, true));

            }
            if (rightPage != null)
            {
                // The right panel animates with the state just flipped for the left panel, so both
                // always move together.
                StartCoroutine(AnimatePage(leftIsOpen, 0.5f, false));
            }
        }

        /// <summary>
        /// 执行左侧页面的展开/收起动画,并相应调整右侧页面的宽度
        /// </summary>
        /// <param name="isOpen">是否展开页面</param>
        /// <param name="duration">动画持续时间</param>
        private IEnumerator AnimatePage(bool isOpen, float duration, bool isLeftPage)
        {
            if (isLeftPage)
            {
                if (leftOpenBtnText != null)
                {
                    // The label shows "<" when open and ">" when closed.
                    leftOpenBtnText.text = isOpen ? "<" : ">";
                }
                // Closed means x = 0, not the initial position.
                float targetX = isOpen ? initialLeftPageX : 0;
                float elapsedTime = 0f;
                float startX = leftPage.anchoredPosition.x;

                while (elapsedTime < duration)
                {
                    elapsedTime += Time.deltaTime;
                    float t = elapsedTime / duration;
                    // For example, from 0 to 300 with the curve at 0.5 at t = 0.5, x is 150
                    // halfway through.
                    float newX = startX + (targetX - startX) * leftOpenAnimationCurve.Evaluate(t);
                    leftPage.anchoredPosition = new Vector2(newX, leftPage.anchoredPosition.y);
                    yield return null;
                }
                // Snaps to the exact target, because the last frame's t can overshoot 1 or fall
                // short of the curve's end.
                leftPage.anchoredPosition = new Vector2(targetX, leftPage.anchoredPosition.y);
            }
            else
            {
                // Closing shrinks the right panel to zero width; opening restores the width
                // recorded in `Start`.
                float targetWidth = isOpen ? initialRightPageWidth : 0;
                float elapsedTime = 0f;
                float startWidth = rightPage.sizeDelta.x;

                while (elapsedTime < duration)
                {
                    elapsedTime += Time.deltaTime;
                    float t = elapsedTime / duration;
                    float newWidth = startWidth + (targetWidth - startWidth) * leftOpenAnimationCurve.Evaluate(t);
                    rightPage.sizeDelta = new Vector2(newWidth, rightPage.sizeDelta.y);
                    yield return null;
                }
                // Same final snap as for the left panel, applied to the width.
                rightPage.sizeDelta = new Vector2(targetWidth, rightPage.sizeDelta.y);
            }
        }

    }
}
