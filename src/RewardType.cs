// 보상/지불 종류: 값은 우편 type, 한정판 iPaytype
public enum RewardType { weapon, armor, accessory, follower, diamond, gold, honorPoint, plunderTicket, stamina }
