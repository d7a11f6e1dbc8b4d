using UnityEngine;

/// <summary>
///  這個主要的, 用於'自由移動', '立體渲染' 功能
///  通常把這個類別放在相機預製物體內的一個子元素上(is 360 Cam),
///  就是為了要讓相機依附在子元素上, 達成左右眼360轉動.
/// </summary>
public class TALROVANMovementAnchor : MonoBehaviour
{
}
