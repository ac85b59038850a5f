using UnityEngine;
using Spine;
using Spine.Unity;

public class BoxBody : MonoBehaviour
{
    // 컴포넌트
    Rigidbody2D rigidbody;

    // 판단 대리 변수
    bool isDrop;
    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
        isDrop = false;
    }

    private void Update()
    {
        CheckFall();
    }

    /// <summary>
    /// 추락 판단
    /// </summary>
    private void CheckFall()
    {
        // The -0.1 margin ignores tiny downward speeds. Drop runs again on every frame the box
        // keeps falling.
        if (rigidbody.velocity.y < -0.1f)
        {
            Drop();
        }
    }

    /// <summary>
    /// 추락 상태
    /// </summary>
    private void Drop()
    {
        rigidbody.bodyType = RigidbodyType2D.Dynamic;
        Release();
        isDrop = true;
    }

    /// <summary>
    /// 생존자 탑승 해제
    /// </summary>
    private void Release()
    {
        
    }

    /// <summary>
    /// 충돌 판단
    /// </summary>
    /// <param name="collision">콜라이더 정보</param>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Breaks only after a fall has begun and the first contact's vertical relative velocity is
        // above 1. isDrop is never reset to false once set.
        if(isDrop && collision.contacts[0].relativeVelocity.y > 1.0f)
        {
            Break();
        }
    }

    /// <summary>
    /// 박스가 파괴됨
    /// </summary>
    public void Break()
    {
        Destroy(gameObject);
    }
}
