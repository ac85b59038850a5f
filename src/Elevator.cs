using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// 엘레베이터
/// </summary>
public class Elevator : Context
{
    // 컴포넌트
    public SkeletonAnimation animation;

    // 위치
    public Transform[] floor;
    public Transform transform;

    // 현제 층수, 층 계산 때문에 편의상 1부터 시작
    public int currentFloor;

    // 이동 여부
    private bool isMove;

    // 목표 위치
    private Transform goalTransform;

    // 생존자
    private Survivor survivor;

    /// <summary>
    /// 연기 연출
    /// </summary>
    public void OnElevator()
    {
        animation.AnimationName = "On";
    }
    /// <summary>
    /// 연기 연출 종료
    /// </summary>
    public void OutElevator()
    {
        animation.AnimationName = "Off";
    }

    /// <summary>
    /// 위로 이동 가능 여부
    /// </summary>
    /// <returns>위로 이동 가능 여부</returns>
    public bool CanMoveUp()
    {
        // currentFloor is 1-based, so the top floor equals floor.Length. For example, with 3
        // floors you can move up from 1 and 2.
        return currentFloor < floor.Length;
    }

    /// <summary>
    /// 아래로 이동 가능 여부
    /// </summary>
    /// <returns>아래로 이동 가능 여부</returns>
    public bool CanMoveDown()
    {
        return currentFloor > 1;
    }

    /// <summary>
    /// 위로 이동
    /// </summary>
    /// <param name="s">생존자</param>
    public void MoveUp(Survivor s)
    {
        if(currentFloor < floor.Length)
        {
            isMove = true;
            survivor = s;
            survivor.ElevatorStart();
            // The next floor up is at index currentFloor, read before the increment. currentFloor
            // changes at departure, not on arrival.
            goalTransform = floor[currentFloor];
            currentFloor++;
        }
    }

    /// <summary>
    /// 아래로 이동
    /// </summary>
    /// <param name="s">생존자</param>
    public void MoveDown(Survivor s)
    {
        if (currentFloor > 1)
        {
            isMove = true;
            survivor = s;
            survivor.ElevatorStart();
            // The floor below 1-based currentFloor is at index currentFloor-2. For example, from
            // floor 3 the goal is floor[1].
            goalTransform = floor[currentFloor - 2];
            currentFloor--;
        }
    }

    private void Start()
    {
        isMove = false;
    }

    // 목표 위치까지 이동
    private void Update()
    {
        // Moves at 0.5 units per second. Arrival is checked on y only, and the exact comparison
        // works because MoveTowards lands exactly on the target.
        if (isMove)
        {
            // 이동
            transform.localPosition = Vector3.MoveTowards(transform.localPosition,
                goalTransform.localPosition, Time.deltaTime / 2.0f);

            // 목표 위치 도착
            if(transform.localPosition.y == goalTransform.localPosition.y)
            {
                isMove = false;
                survivor.ElevatorArrive();
            }
        }
    }
}
