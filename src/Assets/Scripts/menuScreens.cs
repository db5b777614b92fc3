//экраны меню; curScreen начинается с первого (меню приходит из загрузки)
public enum menuScreens {
	msLoading,
	msMain,
	msTrack,
	msBike,
	msRider,
	msOptions,
	msHelp,
	msGame,
	msFinish,
	msFinishTrickRun
}
