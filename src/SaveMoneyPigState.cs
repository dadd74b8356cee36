//存钱猪挡板页的状态
public enum SaveMoneyPigState
{
    state1,         //猪猪猪猪
    state2,         //动动动动
    state3,         //滚滚滚滚
    state4,         //砸砸砸砸
    state5,         //胖胖胖胖
}
