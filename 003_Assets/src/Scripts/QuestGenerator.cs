/*
 * Builds multiple-choice arithmetic questions with small whole-number answers. GenerateQuestion
 * picks an operator that differs from the previous call's when it can and draws operands until a
 * range check passes. It then surrounds the result with distractors, taken first from near values
 * and then from random ones, and puts the answer in a random slot with colours assigned by slot.
 * GenerateQuestionSet calls it count times; the static Random and last-operator record are shared
 * by every instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// One generated question; correctIndex is the position in options of the entry holding the answer.
/// </summary>
[System.Serializable]
public class MathQuestion
{
    public string questionText;
    public List<Option> options;
    public int correctIndex;
}

/// <summary>
/// One answer choice: its number and the hoop colour of its slot.
/// </summary>
[System.Serializable]
public class Option
{
    public int value;
    public HoopColor color;
}
public class QuestionGenerator : MonoBehaviour
{
    // 操作符選項（直接定義在類別中）
    private static readonly string[] operations = new string[] { "+", "-", "×", "÷" };
    
    // 隨機數生成器（類別級別）
    private static readonly System.Random rand = new System.Random();
    
    // 用於確保題目多樣性的上一次操作符記錄
    private static string lastOperation = "";

    /// <summary>
    /// 生成一道數學題目。
    /// difficulty: 0 表示 Easy (2 個選項)，1 表示 Normal (3 個選項)，2 表示 Hard (4 個選項)。
    /// </summary>
    public MathQuestion GenerateQuestion(int difficulty)
    {
        MathQuestion question = new MathQuestion();
        question.options = new List<Option>();
    
        // 根據難度決定選項總數
        int numOptions = 2;
        // Any difficulty other than 0, 1 or 2 keeps the default of two options.
        switch (difficulty)
        {
            case 0: numOptions = 2; break; // Easy
            case 1: numOptions = 3; break; // Normal
            case 2: numOptions = 4; break; // Hard
        }
    
        int a = 0, b = 0, result = 0;
        string operation = "";
        bool validQuestion = false;
        
        // 選擇操作符，尋找符合範圍的題目
        // 確保不會連續生成相同操作符的題目
        int attempts = 0;
        // Up to 10 draws try to avoid repeating the previous operator; if all 10 match it, the
        // repeat is kept.
        do
        {
            operation = operations[rand.Next(operations.Length)];
            attempts++;
        } while (operation == lastOperation && attempts < 10);
        
        // 記錄這次使用的操作符
        lastOperation = operation;
        
        // Operands are redrawn up to 50 times until the operator's check passes, and the last
        // draw's values are used either way.
        for (int attempt = 0; attempt < 50 && !validQuestion; attempt++)
        {
            switch (operation)
            {
                case "+":
                    // 增強多樣性：使用更廣泛的隨機範圍
                    a = rand.Next(1, 80);          // 第一個數字：1-79
                    // The upper bound is exclusive, so b ≤ 99 - a and the sum is at most 99. For
                    // example, with a = 79, b is drawn from 1 to 20.
                    b = rand.Next(1, 100 - a);     // 第二個數字：確保和不超過100
                    result = a + b;
                    validQuestion = (result <= 100);
                    break;
                case "-":
                    // 增強多樣性
                    a = rand.Next(2, 100);         // 第一個數字：2-99
                    // For a = 2, Next(1, 1) yields 1, giving 2 - 1 = 1. Otherwise b ≤ a - 2, so
                    // the difference is at least 2.
                    b = rand.Next(1, a - 1);       // 第二個數字：確保結果為正
                    result = a - b;
                    validQuestion = (result >= 1);
                    break;
                case "×":
                    // 乘法：保持在小範圍內確保結果不超過100
                    a = rand.Next(2, 13);
                    b = rand.Next(2, 13);
                    result = a * b;
                    validQuestion = (result <= 100);
                    break;
                case "÷":
                    // 除法：確保結果為整數且被除數 <= 100
                    b = rand.Next(2, 10);        // 除數：2-9
                    int quotient = rand.Next(2, 50); // 商：2-49
                    // Building the dividend as divisor times quotient keeps the division exact.
                    // Only the a ≤ 100 check can fail; for example, b = 9 with quotient 20 gives
                    // 180, which is redrawn.
                    a = b * quotient;            // 被除數
                    result = a / b;              // 結果一定是整數
                    validQuestion = (a <= 100);
                    break;
            }
        }
    
        // 生成題目文本
        question.questionText = $"{a} {operation} {b} = ?";
    
        // 生成與正確答案接近的選項
        HashSet<int> uniqueOptions = new HashSet<int>();
        // Seeding the set with the answer keeps every distractor distinct from it and from each
        // other.
        uniqueOptions.Add(result); // 先加入正確答案
    
        // 優先：生成常見的接近值（如數字反轉、加減小數等）
        List<int> closeOptions = new List<int>();
    
        // 選項1: 數字反轉（對2位數有效）
        int reversed = ReverseDigits(result);
        // ReverseDigits maps 42 to 24, 7 to 70 and 100 to 10, so single-digit answers can also
        // gain a two-digit distractor.
        if (reversed >= 1 && reversed <= 100 && reversed != result && !uniqueOptions.Contains(reversed))
        {
            closeOptions.Add(reversed);
            uniqueOptions.Add(reversed);
        }
    
        // 選項2: 加減10
        int plus10 = result + 10;
        int minus10 = result - 10;
        if (plus10 <= 100 && !uniqueOptions.Contains(plus10))
        {
            closeOptions.Add(plus10);
            uniqueOptions.Add(plus10);
        }
        if (minus10 >= 1 && !uniqueOptions.Contains(minus10))
        {
            closeOptions.Add(minus10);
            uniqueOptions.Add(minus10);
        }
    
        // 選項3-6: 其他接近值（加減1到3）
        for (int offset = 1; offset <= 3; offset++)
        {
            // For answer 42, the near values are 24, 52, 32, 43, 41, 44, 40, 45 and 39: nine
            // candidates against the three that Hard needs. Values above 100 or below 1 are
            // dropped.
            int option1 = result + offset;
            int option2 = result - offset;
        
            if (option1 <= 100 && !uniqueOptions.Contains(option1))
            {
                closeOptions.Add(option1);
                uniqueOptions.Add(option1);
            }
            if (option2 >= 1 && !uniqueOptions.Contains(option2))
            {
                closeOptions.Add(option2);
                uniqueOptions.Add(option2);
            }
        }
    
        // 打亂候選選項
        Shuffle(closeOptions);
    
        // 從候選選項中選擇所需數量
        int wrongOptionsNeeded = numOptions - 1;
        List<int> wrongOptions = new List<int>();
    
        // 首先使用接近值
        for (int i = 0; i < closeOptions.Count && wrongOptions.Count < wrongOptionsNeeded; i++)
        {
            wrongOptions.Add(closeOptions[i]);
        }
    
        // 如果還不夠，添加隨機值
        while (wrongOptions.Count < wrongOptionsNeeded)
        {
            // This fallback runs only when there are too few near values; it draws from 1 to 100
            // and skips values already used.
            int opt = rand.Next(1, 101);
            if (!uniqueOptions.Contains(opt))
            {
                wrongOptions.Add(opt);
                uniqueOptions.Add(opt);
            }
        }
    
        // 生成正確答案的索引
        question.correctIndex = rand.Next(numOptions);
    
        // 定義選項顏色數組
        HoopColor[] colors = new HoopColor[] { 
            HoopColor.Red, HoopColor.Blue, HoopColor.Yellow, HoopColor.Green 
        };
    
        // 創建選項列表，確保正確答案在隨機位置
        int wrongOptionIndex = 0;
        // Wrong values fill the other slots in shuffled order, and each slot's colour is fixed:
        // Red, Blue, Yellow, Green for slots 0 to 3.
        for (int i = 0; i < numOptions; i++)
        {
            int optValue;
        
            if (i == question.correctIndex)
            {
                // 這是正確答案
                optValue = result;
            }
            else
            {
                // 這是錯誤答案
                optValue = wrongOptions[wrongOptionIndex];
                wrongOptionIndex++;
            }
        
            // 獲取顏色 (安全處理任何數量的選項)
            HoopColor color = (i < colors.Length) ? colors[i] : HoopColor.Red;
        
            question.options.Add(new Option
            {
                value = optValue,
                color = color
            });
        }
    
        return question;
    }
    
    // 數字反轉功能（對兩位數有效）
    private int ReverseDigits(int num)
    {
        // 對於兩位數，如 63 會變成 36
        return (num % 10) * 10 + (num / 10);
    }
    
    // Fisher-Yates 隨機化列表（自定義泛型方法）
    private void Shuffle<T>(List<T> list)
    {
        // Walks from the end, swapping each element with a random one at or before it.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = rand.Next(i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// 產生一組題目 (例如：3題 , 依序)，確保題目間有多樣性。
    /// </summary>
    public List<MathQuestion> GenerateQuestionSet(int count, int difficulty)
    {
        List<MathQuestion> questions = new List<MathQuestion>();
        for (int i = 0; i < count; i++)
        {
            questions.Add(GenerateQuestion(difficulty));
        }
        return questions;
    }
}
