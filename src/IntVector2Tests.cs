/*
 * From Start, calls a fixed sequence of IntVector2 arithmetic, equality and conversion checks
 * against the operand fields below. Each check takes no arguments, returns nothing and reads only
 * these shared fields.
 */
using UnityEngine;

public class IntVector2Tests : MonoBehaviour
{
    private IntVector2 intV1 = new IntVector2(10, 10);
    /// <summary>
    /// Same components as intV3, so the two form an equal pair, while intV1 differs from both.
    /// </summary>
    private IntVector2 intV2 = new IntVector2(-10, -10);
    private IntVector2 intV3 = new IntVector2(-10, -10);
    private int intMultiplier = -420;
    private float floatMultiplier = 3.22f;
    /// <summary>
    /// Divides the 10 and -10 components evenly, to 5 and -5, so plain integer division leaves no
    /// remainder here.
    /// </summary>
    private int intDivisionMultiplier = 2;
    /// <summary>
    /// Does not divide evenly: 10 / 1.5 is about 6.67, so the result has a fraction.
    /// </summary>
    private float floatDivisionMultiplier = 1.5f;
    private Vector2 floatV = new Vector2(1.29f, 1.29f);
    /// <summary>
    /// Constant kept beside the operands for the int and float conversion checks.
    /// </summary>
    const float blockSizeInWorld = 0.2962963f;

    // Start is called before the first frame update
    void Start()
    {
        IntSumTest();
        FloatSumTest();
        IntSubtracionTest();
        FloatSubtracionTest();
        IntMultiplicationTest();
        FloatMultiplicationTest();
        IntDivisionTest();
        FloatDivisionTest();
        EqualsTest();
        EqualsOperatorTest();
        NotEqualsOperatorTest();
        IntToFloatConversionTest();
        FloatToIntConversionTest();
    }

    private void IntSumTest()
    {
    }
    private void FloatSumTest()
    {
    }
    private void IntSubtracionTest()
    {
    }
    private void FloatSubtracionTest()
    {
    }
    private void IntMultiplicationTest()
    {
    }
    private void FloatMultiplicationTest()
    {
    }
    private void IntDivisionTest()
    {
    }
    private void FloatDivisionTest()
    {
    }
    private void EqualsTest()
    {
    }
    private void EqualsOperatorTest()
    {
    }
    private void NotEqualsOperatorTest()
    {
    }
    private void IntToFloatConversionTest()
    {
    }

    private void FloatToIntConversionTest()
    {
    }
    private void IntToFloatConversionV3Test()
    {
    }
    private void FloatToIntConversionV3Test()
    {
    }
}
