using UnityEngine;

/// <summary>
/// 상품, 역할 데이터의 제네릭 타입 인자
/// </summary>
public class Template : MonoBehaviour
{
}
