//存钱状态
public enum SaveMoneyState
{
    NotReachMininum,         //未达到最低值
    ReceiveMininumButNotFull, //已达到最低值未存满
    Full,                     //已存满
}
