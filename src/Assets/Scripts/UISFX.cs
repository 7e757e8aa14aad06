// The UI sound effects that UISound.PlaySound plays; the value is the index into UISound.clips.
public enum UISFX
{
	ButtonPress,
	BackButtonPress,
	ScreenChange,
	PopupWindowOpen,
	PopupWindowClose,
	AttackCoolDownDone,
	DefenseCoolDownDone,
	UtilityCoolDownDone
}
