/*
 * Declares a popup widget type that adds nothing to its PopupWidget base.
 */
using UnityEngine;

public class BlockIntegrationWindow : PopupWidget  {

}
